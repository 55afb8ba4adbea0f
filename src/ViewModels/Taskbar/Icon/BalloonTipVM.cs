/*
 * Balloon tip view model with bindable Text, Title and Icon. Show displays nothing itself: it
 * raises ShowRequest with the requested duration in milliseconds, and the subscribers handle
 * display.
 */
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Taskbar.Icon
{
    /// <summary>
    /// Podpowiedź. Widoczność kontrolowana poprzez ShowRequest.
    /// </summary>
    public class BalloonTipVM : BaseViewModel
    {
        #region CtorsMethods / Methods / Properties

        public delegate void ShowRequestHandler(BalloonTipVM sender, ShowRequestEventArgs e);

        string _text;
        string _title;
        BalloonTipIcons _icon;

        public event ShowRequestHandler ShowRequest;

        public void InvokeShowRequest(ShowRequestEventArgs e)
        {
            // With no subscriber, a show request is silently dropped.
            if (ShowRequest != null)
            {
                ShowRequest(this, e);
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                Set(() => Text, ref _text, value);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                Set(() => Title, ref _title, value);
            }
        }

        public BalloonTipIcons Icon
        {
            get { return _icon; }
            set
            {
                Set(() => Icon, ref _icon, value);
            }
        }

        public void Show(int milisec)
        {
            ShowRequestEventArgs e = new ShowRequestEventArgs(milisec);
            InvokeShowRequest(e);
        }
        #endregion
    }
    /// <summary>
    /// Carries the requested display time in milliseconds from Show to ShowRequest handlers, and
    /// handlers may change it through the setter.
    /// </summary>
    public class ShowRequestEventArgs
    {
        int _milisec;

        public ShowRequestEventArgs(int milisec)
        {
            _milisec = milisec;
        }

        public int Milisec
        {
            get { return _milisec; }
            set { _milisec = value; }
        }
    }
}
