/*
 * Adds database backup tasks for the Windows user whose SID is captured when the task object is
 * built, so that user's GUI session can be found later through an IServiceAdministrator. CheckTask
 * reports expiry or a missing session. Run then expands a leading "~" in the model's remote path
 * against the user's root, checks the target folder, and hands the model to the task management
 * facade. A remote path that fails a check is cleared to null after a message is shown, and the
 * tasks are still added.
 */
using System;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.GUI;
using ServiceClientCommon;
using ServiceClientCommon.API;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.Exceptions;
using Language;
using Utils.Helpers;

namespace iBardWpfClient.CommandLine
{
    [Serializable]
    class AddDBTask : APITask
    {
        private const string RelativeHome = "~";
        private readonly DBBackupData _model;
        /// <summary>
        /// SID of the user who built the task, read in the constructor; Run and CheckTask both use
        /// it to find that user's GUI session.
        /// </summary>
        private readonly string _userSid;

        public AddDBTask(DBBackupData model)
            : base(DateTime.MaxValue)
        {
            _model = model;
            _userSid = WindowsPrincipalHelper.UserSid;
        }

        public override string Name
        {
            get { return "DBTask"; }
        }

        /// <summary>
        /// The session is used without a null check, so Run relies on CheckTask having returned
        /// NoErrors. The path is made absolute before it is checked because the check opens it.
        /// TaskResult is set true once the facade call returns, whether or not the remote path
        /// survived the checks.
        /// </summary>
        public override void Run(IServiceAdministrator serviceAdministrator)
        {
            var sf = serviceAdministrator.FindLoggedUserWithGUI(this._userSid);

            if (_model.RemotePath != null)
            {
                MakeAbsoluteRemotePath(sf);

                CheckRemotePath(sf);
            }

            sf.TaskManagementFacade.AddDatabasesBackupTasksWithGUI(_model, new GuiProviderContext(_userSid));

            this.TaskResult = true;
        }

        public override CheckTaskResult CheckTask(IServiceAdministrator serviceAdministrator)
        {
            if (base.CheckTask(serviceAdministrator) == CheckTaskResult.TaskExpired)
            {
                return CheckTaskResult.TaskExpired;
            }

            var sf = serviceAdministrator.FindLoggedUserWithGUI(this._userSid);

            if (sf == null)
            {
                return CheckTaskResult.UserNotLogged;
            }

            return CheckTaskResult.NoErrors;
        }

        /// <summary>
        /// Checks run in the order virtual, synchronized, writable; the first that fails shows its
        /// message, clears RemotePath and stops. A missing folder is handled the same way, while
        /// any other exception leaves the path as it is and propagates to Run. The using block
        /// disposes the handle on every exit.
        /// </summary>
        private void CheckRemotePath(IServiceFacade sf)
        {
            var gui = sf.GuiDispatcher.GetGui(GuiProviderContext.InteractiveGui);

            try
            {
                var remotePath = IBardVisualRemotePath.Wrap(this._model.RemotePath);

                using (IFileSystemHandle handle = sf.UserQueriesFacade.ObtainFileSystemHandle(remotePath))
                {
                    IDirectory directory = handle.GetContents();

                    if (directory.IsVirtualElement)
                    {
                        gui.ShowMessage(Resource.VD_WriteOperationDenied);

                        this._model.RemotePath = null;
                        return;
                    }

                    if (directory.IsSynchronized)
                    {
                        gui.ShowMessage(Resource.UAF_CopyAttemptToSynchronizedDir);
                        this._model.RemotePath = null;
                        return;
                    }

                    if (!directory.HasWritePrivilege)
                    {
                        gui.ShowMessage(Resource.TT_NoWritePrivilage);
                        this._model.RemotePath = null;
                        return;
                    }
                }
            }
            catch (FileSystemElementNotFoundException fee)
            {
                gui.ShowMessage(fee.Message);
                this._model.RemotePath = null;
            }
        }

        /// <summary>
        /// Only paths that start with "~" change: with a user root whose FullPath is "/root",
        /// "~/db" becomes "/root/db". Any other path is left exactly as given.
        /// </summary>
        private void MakeAbsoluteRemotePath(IServiceFacade sf)
        {
            var remoteRoot = "";

            if (this._model.RemotePath.StartsWith(RelativeHome))
            {
                using (IFileSystemHandle handle = sf.UserQueriesFacade.GetUserRootHandle())
                {
                    remoteRoot = handle.GetRemotePath().FullPath;
                }

                // Replaces only the leading "~"; one elsewhere in the path is part of a name.
                this._model.RemotePath = remoteRoot + this._model.RemotePath.Substring(RelativeHome.Length);
            }
        }
    }
}
