/*
 * Keeps one active view model for the UI: a bottom workspace plus a stack of overlays pushed on
 * top of it. SwitchWorkspace closes the bottom and every overlay before opening the new one.
 * OverlayWorkspace pushes a dialog and makes it active; when that dialog closes, the next overlay
 * or the bottom becomes active again. Each opened workspace shows the loading indicator until it
 * raises AllDataLoaded, and its handlers are detached when it raises Closed.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Linq.Expressions;

namespace iBardWpfClient.ViewModels.General
{
    //workspace changing machinery is here
    public class WorkspacesVM : ViewModelBase
    {
        #region fields
        /// <summary>
        /// The workspace set by the last SwitchWorkspace; ActiveWorkspace falls back to it once the
        /// overlay stack is empty.
        /// </summary>
        private BaseViewModel _bottomWorkspace;
        /// <summary>
        /// Starts true so the loading indicator shows before the first workspace has loaded.
        /// </summary>
        private bool _loadingWorkspaceVisible=true;
        /// <summary>
        /// Overlays in push order; while Count &gt; 0 the top one is the active workspace.
        /// </summary>
        private readonly Stack<BaseViewModel> _overlayingWorkspaces = new Stack<BaseViewModel>();
        private BaseViewModel _activeWorkspace;
        #endregion




        #region prop
        public BaseViewModel ActiveWorkspace
        {
            get { return _activeWorkspace; }
            private set { Set(()=>ActiveWorkspace, ref _activeWorkspace, value);}
        }
        public bool LoadingWorkspaceVisible { get { return _loadingWorkspaceVisible; } 
            set{Set(()=>LoadingWorkspaceVisible,ref _loadingWorkspaceVisible,value);} }
        #endregion
        #region public
        public void SwitchWorkspace(BaseViewModel workspaceViewModel)
        {
            // Asking for the already active instance does nothing, so it is not closed and
            // reopened.
            if (ActiveWorkspace == workspaceViewModel)
                return;
            if (_bottomWorkspace != null)
                _bottomWorkspace.Close();
            // Each overlay is unhooked before Close so that HandleOverlayingWorkspaceClosed does
            // not pop the stack again while this loop drains it.
            while (_overlayingWorkspaces.Count > 0)
            {
                var overlayingWorkspace = _overlayingWorkspaces.Pop();
                UnhookOverlayingWorkspace(overlayingWorkspace);
                overlayingWorkspace.Close();
            }
            SetNewWorkspace(workspaceViewModel);
            _bottomWorkspace = ActiveWorkspace;
        }

        public void OverlayWorkspace(BaseViewModel dialogViewModel)
        {
            if (ActiveWorkspace == dialogViewModel || dialogViewModel == null)
                return;
            _overlayingWorkspaces.Push(dialogViewModel);
            HookOverlayingWorkspace(dialogViewModel);
            SetNewWorkspace(dialogViewModel);
        }

        private void SetNewWorkspace(BaseViewModel workspace)
        {
            // The null and same-instance checks keep handlers from being subscribed twice and Open
            // from running on the active workspace; a null workspace still clears ActiveWorkspace.
            if (workspace != null && workspace != ActiveWorkspace)
            {
                LoadingWorkspaceVisible = true;
                workspace.AllDataLoaded += HandleAllDataLoaded;
                workspace.Closed += HandleWorkspaceClosed;
                workspace.Open();
            }
            ActiveWorkspace = workspace;
        }

        /// <summary>
        /// Runs for bottom and overlay workspaces alike, hiding the sender and detaching both
        /// handlers attached in SetNewWorkspace, so a later reopen subscribes them again.
        /// </summary>
        private void HandleWorkspaceClosed(object sender, EventArgs e)
        {
            BaseViewModel baseViewModel = sender as BaseViewModel;
            if (baseViewModel == null)
                return;
            baseViewModel.IsVisible = false;
            baseViewModel.AllDataLoaded -= HandleAllDataLoaded;
            baseViewModel.Closed -= HandleWorkspaceClosed;
        }

        private void HookOverlayingWorkspace(BaseViewModel workspace)
        {
            workspace.Closed += HandleOverlayingWorkspaceClosed;
        }
        private void UnhookOverlayingWorkspace(BaseViewModel workspace)
        {
            workspace.Closed -= HandleOverlayingWorkspaceClosed;
        }

        /// <summary>
        /// Pops the most recently pushed overlay and exposes what lies below: with bottom A and
        /// overlays B, C, closing C makes B active, then closing B makes A active. The revealed
        /// workspace is assigned directly rather than through SetNewWorkspace, so it is not
        /// reopened.
        /// </summary>
        private void HandleOverlayingWorkspaceClosed(object sender, EventArgs e)
        {
            UnhookOverlayingWorkspace(_overlayingWorkspaces.Pop());
            ActiveWorkspace = _overlayingWorkspaces.Count > 0 ? _overlayingWorkspaces.Peek() : _bottomWorkspace;
        }

        /// <summary>
        /// The workspace that finished loading becomes visible and the shared loading indicator is
        /// hidden.
        /// </summary>
        private void HandleAllDataLoaded(object sender, EventArgs e)
        {
            ((BaseViewModel) sender).IsVisible = true;
            LoadingWorkspaceVisible = false;
        }
        #endregion
    }
}
