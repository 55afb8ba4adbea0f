using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using ServiceClientCommon;
using IBardCoreStructure.RemoteCommunication;
class C {
  static void Main() {
    ChannelServices.RegisterChannel(new TcpChannel(0), false);
    var p = (IServiceAdministratorProvider)Activator.GetObject(typeof(IServiceAdministratorProvider), "tcp://127.0.0.1:9091/ServiceAdministratorProvider");
    var sa = p.ServiceAdministrator;
    try { Console.WriteLine("proxy: " + sa.ProxyProperties.IsProxed); } catch (Exception e) { Console.WriteLine("proxy FAIL " + e.GetType().Name + ": " + e.Message); }
    try { Console.WriteLine("urls: " + sa.StaticDataProvider.GetUrlsByLang().HelpURL); } catch (Exception e) { Console.WriteLine("urls FAIL " + e.GetType().Name + ": " + e.Message); }
    try { var f = sa.FindLoggedUser(Utils.Helpers.WindowsPrincipalHelper.UserSid); Console.WriteLine("facade: " + (f != null));
      Console.WriteLine("plan: " + f.AvailableFeatures.AccountDetails.CanNotifyByEmail); } catch (Exception e) { Console.WriteLine("plan FAIL " + e.GetType().Name + ": " + e.Message); }
  }
}
