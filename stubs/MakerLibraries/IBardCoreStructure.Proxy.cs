// Stand-in for the maker's proxy settings contract (IBardCoreStructure.Proxy).
namespace IBardCoreStructure.Proxy
{
    public interface IProxyProperties
    {
        bool IsProxed { get; set; }
        string ProxyHost { get; set; }
        int ProxyPort { get; set; }
        bool IsAuthenticationRequired { get; set; }
        string UserAuth { get; set; }
        string PasswordAuth { get; set; }
    }
}
