/*
 * Window view model holding a list of names bound through BlockingElements. The collection is
 * created empty in the constructor and, in this code, is assigned only there.
 */
using System.Collections.ObjectModel;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Dialogs
{
    [MultipleVM]
    public class OverwriteBlockingElementsInfoVM : WindowViewModel
    {
        #region Constructors

        public OverwriteBlockingElementsInfoVM()
        {
            BlockingElements = new ObservableCollection<string>();
        }

        #endregion

        #region Properties

        public ObservableCollection<string> BlockingElements { get; private set; }

        #endregion
    }
}
