/*
 * Builds a workspace view model and switches the main window to it from a background thread.
 * Execute creates the model on the calling thread, runs the OnBeforeModelSwitch hook, and passes
 * the calling thread's dispatcher to SetView. SetView may open a pre-open model first, then
 * switches the workspace through that dispatcher. It marks the optional menu subitem opened and
 * enabled as loading ends.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.Menu;
using iBardWpfClient.Views.Helpers;
using Utils;

namespace iBardWpfClient.ViewModels.Windows
{
    class SelectViewCommand : ICommand
    {
        private readonly Type _modelViewType;
        private readonly Type _preOpenType;
        private readonly MainWindowVM _mainVM;
        /// <summary>
        /// Each Execute writes this field and the thread it starts reads it, so a second Execute
        /// replaces it.
        /// </summary>
        private BaseViewModel _workspaceModel;
        protected readonly MenuSubitemVM subItem;



        /// <summary>
        /// The names are resolved here, so a null pre-open name means no pre-open step and an
        /// unknown name throws at construction.
        /// </summary>
        public SelectViewCommand(MainWindowVM mainVM, MenuSubitemVM subItem, string viewModelType, string preOpenModelType, bool openWorkspace)
            : this(mainVM, GetType(viewModelType), GetType(preOpenModelType), openWorkspace)
        {
            this.subItem = subItem;
        }

        /// <summary>
        /// Without an assembly-qualified name, Type.GetType searches only the calling assembly and
        /// mscorlib; an unresolved name becomes an exception.
        /// </summary>
        private static Type GetType(string viewModelType)
        {
            if (viewModelType == null)
                return null;

            var type = Type.GetType(viewModelType);

            if (type == null) 
                throw new InvalidOperationException("Could not get type: " + viewModelType);

            return type;
        }

        public SelectViewCommand(MainWindowVM mainVM, Type modelViewType, Type preOpenViewType, bool openWorkspace)
        {
            if (openWorkspace && !modelViewType.IsSubclassOf(typeof(BaseViewModel)))
                throw new Exception("Must be subclass of BaseViewModel");

            if (preOpenViewType != null)
                _preOpenType = preOpenViewType;

            _modelViewType = modelViewType;
            _mainVM = mainVM;    
        }

        /// <summary>
        /// Runs on the background thread. The subitem stays disabled until the pre-open model's
        /// AllDataLoaded fires. The workspace switch runs synchronously on the dispatcher's thread,
        /// because WPF objects belong to their thread.
        /// </summary>
        private void SetView(Dispatcher dispatcher)
        {
            // A command built from types alone has no menu entry to mark.
            if (subItem != null)
                subItem.IsOpened = false;

            var preOpenModel = BaseViewModel.InstantiateAndBuildVMByType(_preOpenType, false);
            if (preOpenModel != null)
            {
                if (subItem != null)
                    subItem.IsEnabled = false;
                preOpenModel.Open();
                if (subItem != null)
                    preOpenModel.AllDataLoaded +=
                        (sender, args) =>
                        {
                            subItem.IsOpened = true;
                            subItem.IsEnabled = true;
                        };
            }

            // With no model, nothing is switched, and only AllDataLoaded can mark the subitem
            // opened.
            if (_workspaceModel != null)
            {
                dispatcher.Invoke(() => _mainVM.SwitchWorkspace(_workspaceModel));
                if (subItem != null)
                    subItem.IsOpened = true;
            }
        }

        protected virtual void OnBeforeModelSwitch(BaseViewModel workspaceModel)
        {
        }

        #region ICommand members implementation

        /// <summary>
        /// Always executable; this class never raises CanExecuteChanged.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _workspaceModel = BaseViewModel.InstantiateAndBuildVMByType(_modelViewType, false);
            OnBeforeModelSwitch(_workspaceModel);

            // Captured before the thread starts, because CurrentDispatcher on the new thread would
            // return that thread's own dispatcher.
            var windDispatcher = Dispatcher.CurrentDispatcher;
            var viewSetter = new System.Threading.Thread(() =>
                                                             {
                                                                 try
                                                                 {
                                                                     SetView(windDispatcher);
                                                                 }
                                                                 catch (Exception e)
                                                                 {
                                                                     // Logged and not rethrown, so a failure doesn't
                                                                     // escape the background thread.
                                                                     Logger.WriteException(e);
                                                                 }

                                                             });
            viewSetter.Start();
        }

        #endregion
    }
}
