/*
 * Thin sharing layer for the WPF client. Each public method forwards to the injected service
 * facade: its user actions part handles sharing with users, outside sharing links and their edits,
 * its user queries part answers synchronization questions, and its account details report which
 * link options the account allows. The facade arrives through Unity's injection method, so it must
 * be set before any call. Unsharing goes through a sharing-logic object fetched per path with the
 * current GUI context. Removing all users runs as a long operation, while removing one user runs
 * on the caller's thread.
 */
using System.Collections.Generic;
using IBardCommon.Paths;
using iBardWpfClient.Common.Remoting;
using ServiceClientCommon;
using IBardHighLevel.UserActionsFacadeHelpers;
using Unity;
using Action = System.Action;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Services.General;

namespace iBardWpfClient.Services
{
    internal class ShareService : ServiceBase
    {
        /// <summary>
        /// Runs the unshare-with-all-users request as a long operation; it is separate from the
        /// workers that transfer sessions create.
        /// </summary>
        private readonly LongOperationWorker _longOperationWorker = new LongOperationWorker();
        private IServiceFacade _serviceFacade;

        /// <summary>
        /// Unity calls this after constructing the service; until then _serviceFacade is null and
        /// every other method would fail with a null reference.
        /// </summary>
        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade)
        {
            _serviceFacade = serviceFacade;
        }

        public void ShareFile(IBardVisualRemotePath iBardPath, string login, bool read, bool write)
        {
            // Read and write rights are passed through as separate flags, together with the
            // current WPF GUI context.
            _serviceFacade.UserActionsFacade.ShareFile(iBardPath,login,read,write, WpfGuiProvider.CurrentContext);
        }

        public void UnShareFileWithUser(IBardVisualRemotePath iBardPath,  string login)
        {
            GetSharingLogic(iBardPath).UnshareFileWithUser(login);
        }

        public void UnShareFileWithAllUser(IBardVisualRemotePath iBardPath)
        {
            // Both the lookup of the sharing logic and the unsharing run inside the long
            // operation, not on the caller's thread.
            _longOperationWorker.DoLongOperation(() => GetSharingLogic(iBardPath).UnshareFileWithAllUsers());
        }

        public bool IsSynchronizedElement(IBardVisualRemotePath iBardPath)
        {
            return _serviceFacade.UserQueriesFacade.IsSynchronized(iBardPath);
        }

        public bool HasSynchronizedChildren(IBardVisualRemotePath iBardPath)
        {
            return _serviceFacade.UserQueriesFacade.HasSynchronizedChildren(iBardPath);
        }
        
        public IShareElementActions GetFileSharingInfo(IBardVisualRemotePath iBardPath)
        {
            // Returns a newly fetched sharing-logic object on each call, the same kind the unshare
            // methods act on.
            return GetSharingLogic(iBardPath);
        }

        public ISharingOutside ShareOutside(IBardVisualRemotePath iBardPath)
        {
            return _serviceFacade.UserActionsFacade.ShareFileOutside(iBardPath);
        }

        public void DeleteFileSharingOutsidde(long sharingId)
        {
            _serviceFacade.UserActionsFacade.DeleteFileSharing(sharingId);
        }

        public ISharingOutside GetSharingOutside(IBardVisualRemotePath iBardPath)
        {
            return _serviceFacade.UserActionsFacade.GetSharingOutside(iBardPath);
        }

        public ISharingOutside EditSharingOutside(ISharingOutside sharingOutside)
        {
            return _serviceFacade.UserActionsFacade.EditSharingOutside(sharingOutside);
        }

        public bool CanGenerateLink()
        {
            long? numberOfLinks = _serviceFacade.AvailableFeatures.AccountDetails.SharingLinksLeft;
            // A null count compares false with 0, so both null and 0 give false; for example, 3
            // links left gives true.
            return numberOfLinks > 0 && numberOfLinks != null;
        }

        public bool CanGeneratePassword()
        {
            // An unknown (null) flag counts as unavailable; CanGenerateDate treats its flag the
            // same way.
            return _serviceFacade.AvailableFeatures.AccountDetails.SharingPasswordAvailable ?? false;
        }

        public bool CanGenerateDate()
        {
            return _serviceFacade.AvailableFeatures.AccountDetails.SharingExpirationDateAvailable ?? false;
        }

        public List<ISharingPrivileges> GetSharingInsideUsers(IBardVisualRemotePath remotePath)
        {
            return _serviceFacade.UserActionsFacade.GetSharingInsideUsers(remotePath);
        }

        private IShareElementActions GetSharingLogic(IBardVisualRemotePath iBardPath)
        {
            // The path and the current GUI context select the sharing logic; nothing is cached
            // between calls.
            return _serviceFacade.UserActionsFacade.GetSharingInfo(iBardPath, WpfGuiProvider.CurrentContext);
        }
    }
}
