/*
 * Forwards log reporting to the injected IServiceFacade: SendReport passes the message on and
 * PrepareLogsPack returns the facade's result, so Unity's injection method must have run before
 * either is called.
 */
using GalaSoft.MvvmLight.Threading;
using iBardWpfClient.ViewModels;
using Unity;
using ServiceClientCommon;
using Utils;

namespace iBardWpfClient.Services
{
    public class ReportingService : ReportingServiceBase
    {
        private IServiceFacade _serviceFacade;

        [InjectionMethodAttribute]
        public void Inject(IServiceFacade serviceFacade)
        {
            _serviceFacade = serviceFacade;
        }
        public override void SendReport(string message)
        {
            _serviceFacade.SendLogsReport(message);
        }

        public override string PrepareLogsPack()
        {
            return _serviceFacade.PrepareLogsPack();
        }
    }
}
