/*
 * Exposes file-version operations for a remote path on top of an injected service facade: listing
 * previous versions, removing or downloading one, reading the local path, and turning version
 * control on or off. Removing and downloading a single version run through a long-operation
 * worker. Removing all versions runs on a thread-pool thread and raises AllVersionsRemoved when
 * the deletion reports success. Every member depends on the facade set by Inject, and the current
 * GUI context is passed to each facade call that takes one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.RemoteCommunication;
using IBardHighLevel.UserActionsFacadeHelpers;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.Services.General;
using Language;
using Unity;
using Utils;
using IBardCommon.Paths;
using ServiceClientCommon;

namespace iBardWpfClient.Services
{
    class VersioningService: ServiceBase
    {
        readonly LongOperationWorker _longOperationWorker = new LongOperationWorker();
        IServiceFacade _serviceFacade;

        #region events
        public event EventHandler AllVersionsRemoved;
        #endregion

        #region public properties and interchange methods
        /// <summary>
        /// Unity calls this after construction; it must run before any other member, since all of
        /// them use _serviceFacade.
        /// </summary>
        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade)
        {
            _serviceFacade = serviceFacade;
        }

        public IEnumerable<IRemoteFileVersionData> GetVersionsByPath(IBardVisualRemotePath iBardPath)
        {
            // The main version is filtered out, so only previous versions are returned.
            return _serviceFacade.UserQueriesFacade.GetFileVersions(iBardPath, WpfGuiProvider.CurrentContext).Where(v => !v.IsMainVersion);
        }

        public void RemoveVersion(IBardVisualRemotePath iBardPath, IRemoteFileVersionData versionData)
        {
            _longOperationWorker.DoLongOperation(() => _serviceFacade.UserActionsFacade.DeletePreviousVerion(iBardPath, versionData, WpfGuiProvider.CurrentContext));
        }

        public void DownloadVersion(IBardVisualRemotePath iBardPath, IRemoteFileVersionData versionData)
        {
            _longOperationWorker.DoLongOperation(() => _serviceFacade.UserActionsFacade.DownloadPreviousVersion(iBardPath, versionData, WpfGuiProvider.CurrentContext));
        }

        public string GetLocalPath(IBardVisualRemotePath iBardPath)
        {
            return _serviceFacade.UserQueriesFacade.GetSynchronizedElementLocalPath(iBardPath);
        }

        public bool IsVersioned(IBardVisualRemotePath iBardPath)
        {
            // The handle is disposed when the block ends. A path counts as versioned only when the
            // element is versioned and the user may write to it.
            using (var fsHandle = _serviceFacade.UserQueriesFacade.ObtainFileSystemHandle(iBardPath))
            {
                return fsHandle.GetElement().IsVersioned && fsHandle.GetElement().HasWritePrivilege;
            }
        }
        public void EnableVersioning(IBardVisualRemotePath iBardPath)
        {
            using (var fsHandle = _serviceFacade.UserQueriesFacade.ObtainFileSystemHandle(iBardPath))
                _serviceFacade.UserActionsFacade.TurnOnVersionControl(fsHandle.GetInternalPath(), WpfGuiProvider.CurrentContext);
        }

        public void DisableVersioning(IBardVisualRemotePath iBardPath)
        {
            using (var fsHandle = _serviceFacade.UserQueriesFacade.ObtainFileSystemHandle(iBardPath))
                _serviceFacade.UserActionsFacade.TurnOffVersionControl(fsHandle.GetInternalPath(), WpfGuiProvider.CurrentContext);
        }

        public bool IsVersioningAvailableAccordingToPrivileges(IBardVisualRemotePath iBardPath)
        {
            using (var fsHandle = _serviceFacade.UserQueriesFacade.ObtainFileSystemHandle(iBardPath))
                return fsHandle.GetElement().HasWritePrivilege;
        }

        public bool IsVersioningAvailableAccordingToTariff()
        {
            // Returns false only for a VersionLimit of zero; any other value allows versioning.
            return _serviceFacade.AvailableFeatures.VersionLimit != 0;
        }

        public void RemoveAllVersions(IBardVisualRemotePath path)
        {
            // Runs off the calling thread, so this method returns before deletion ends, and
            // AllVersionsRemoved is raised on the pool thread rather than the caller's.
            ThreadPool.QueueUserWorkItem(param =>
                                             {
                                                 try
                                                 {
                                                     using (var handle = _serviceFacade.UserQueriesFacade.ObtainFileSystemHandle(path))
                                                     {
                                                         var removed= _serviceFacade.UserActionsFacade.DeleteAllPreviousVersions(handle.GetInternalPath(), WpfGuiProvider.CurrentContext);
                                                         // Raised only when the facade reports that versions
                                                         // were removed.
                                                         if (removed) InvokeAllVersionsRemoved();
                                                     }
                                                 }
                                                 catch (Exception e)
                                                 {
                                                     // Errors are shown and logged here rather than
                                                     // thrown, since nothing on the pool thread would
                                                     // catch them.
                                                     _serviceFacade.GuiDispatcher.GetGui(WpfGuiProvider.CurrentContext).ShowErrorMessage(e);
                                                     Logger.WriteException(_serviceFacade.LoggedUserContext, e);
                                                 }
                                             });   
        }

        #endregion
        #region events
        public void InvokeAllVersionsRemoved()
        {
            // Copies the handler first, so a subscriber removed between the null check and the
            // call cannot cause a null dereference.
            var handler = AllVersionsRemoved;
            if (handler != null) handler.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
