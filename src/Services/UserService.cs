/*
 * Thin wrapper exposing the current user's profile, the partner profile and the admin flag from
 * the service facade's user actions. The container supplies the facade through Inject, which must
 * run before any other member is used.
 */
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Services.General;
using Unity;
using ServiceClientCommon;

namespace iBardWpfClient.Services
{
	public class UserService : ServiceBase
	{
		IUserActionsFacade _userActionsFacade;
		IServiceFacade _serviceFacade;

		[InjectionMethod]
		public void Inject(IServiceFacade serviceFacade)
		{
			_serviceFacade = serviceFacade;
			_userActionsFacade = serviceFacade.UserActionsFacade;
		}

		/// <summary>
		/// The profile is fetched anew on every read.
		/// </summary>
		public bool HasPartner { get { return _userActionsFacade.GetUserProfile().HasPartner; } }

		public IUserProfile GetUserProfile()
		{
			return _userActionsFacade.GetUserProfile();
		}

		public IPartnerProfile GetPartnerProfile()
		{
			return _userActionsFacade.GetPartnerProfile();
		}

		public bool IsAdmin()
		{
			return _serviceFacade.UserActionsFacade.GetLogOnReturnInformation().IsAdmin;
		}
	}
}
