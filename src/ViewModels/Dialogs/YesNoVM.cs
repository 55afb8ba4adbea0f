/*
 * Carries only the four texts; each setter raises PropertyChanged through Set, so a dialog that is
 * already shown picks up new texts.
 */
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Dialogs
{
    /// <summary>
    /// Texts of the yes/no dialog; the dialog's buttons give its result.
    /// </summary>
    public class YesNoVM : WindowViewModel
    {
        /// <summary>
        /// All four texts start as null and are never reset on open, so a reused instance keeps the
        /// texts of its last showing.
        /// </summary>
        private string _title;
        private string _content;
        private string _yesLabel;
        private string _noLabel;

        public string Title
        {
            get { return _title; }
            set { Set(() => Title, ref _title, value); }
        }

        public string Content
        {
            get { return _content; }
            set { Set(() => Content, ref _content, value); }
        }

        public string YesLabel
        {
            get { return _yesLabel; }
            set { Set(() => YesLabel, ref _yesLabel, value); }
        }

        public string NoLabel
        {
            get { return _noLabel; }
            set { Set(() => NoLabel, ref _noLabel, value); }
        }
    }
}
