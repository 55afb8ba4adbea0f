/*
 * Exposes account groups, subusers, file permissions and ownership for file details by forwarding
 * every call to the user query and action facades. Both facades come from the IServiceFacade
 * passed to the Unity injection method.
 */
using System.Collections.Generic;
using ServiceClientCommon;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.RemoteCommunication;

namespace iBardWpfClient.Services
{
    public class FileDetailsService : iBardWpfClient.Services.General.ServiceBase
    {
		private IUserQueriesFacade _userQueriesFacade;
		private IUserActionsFacade _userActionsFacade;

		/// <summary>
		/// Unity calls this after construction. Until it runs, both facade fields are null and
		/// every other member would throw.
		/// </summary>
		[Unity.InjectionMethod]
		public void Inject(IServiceFacade serviceFacade) {
			this._userQueriesFacade = serviceFacade.UserQueriesFacade;
			this._userActionsFacade = serviceFacade.UserActionsFacade;
		}

		public ICollection<string> GetAccountGroups() {
			return _userQueriesFacade.GetAccountGroups();
		}

		/// <summary>
		/// Refresh methods only forward to the query facade; callers read the result through the
		/// matching Get method afterwards.
		/// </summary>
		public void RefreshAccountGroups() {
			_userQueriesFacade.RefreshAccountGroups();
		}

		public ICollection<string> GetAccountSubusers() {
			return _userQueriesFacade.GetAccountSubusers();
		}

		public void RefreshAccountSubusers() {
			_userQueriesFacade.RefreshAccountSubusers();

		}

		public IFilePermissions GetFilePermissions(IFileSystemHandle handle) {
			return _userQueriesFacade.GetFilePermissions(handle);
		}

		public void SetFilePrivileges(IFileSystemHandle handle, IFilePermissions permissions) {
			_userActionsFacade.SetFilePrivileges(handle, permissions);
		}

		public void ChangeFileOwner(IFileSystemHandle handle, string owner) {
			_userActionsFacade.ChangeFileOwner(handle, owner);
		}
	}
}
