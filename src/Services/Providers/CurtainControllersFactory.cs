/*
 * Creates CurtainController objects that share the upgrade-account URL for the current language.
 * Inject reads that URL once from the user actions facade, and it is not read again.
 */
using System;
using IBardCoreStructure.HighLevelLogic;
using iBardWpfClient.Services.General;
using Unity;
using ServiceClientCommon;
using WpfUtil.Helpers;

namespace iBardWpfClient.Services.Providers
{
    public class CurtainControllersFactory : ServiceBase
    {
        #region Fields

        private IServiceFacade _serviceFacade;
        private string _changePlanUrl;

        #endregion Fields

        #region Public

        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade)
        {
            _serviceFacade = serviceFacade;
            _changePlanUrl = _serviceFacade
                .UserActionsFacade
                .GetURLsByLang()
                .UpgradeAccountType;
        }

        public CurtainController CreateCurtainController(Action action)
        {
            return new CurtainController(action, _changePlanUrl);
        }

        public CurtainController CreateCurtainController()
        {
            // Overload for callers with no action: it passes an empty lambda so the controller
            // gets a non-null delegate.
            return new CurtainController(() => { }, _changePlanUrl);
        }

        #endregion Public
    }
}
