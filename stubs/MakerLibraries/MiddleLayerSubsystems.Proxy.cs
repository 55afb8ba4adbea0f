// Stand-in for the maker's proxy settings data (MiddleLayerSubsystems.Proxy).
using System;
using IBardCoreStructure.Proxy;

namespace MiddleLayerSubsystems.Proxy
{
    [Serializable]
    public class ProxyProperties : IProxyProperties
    {
        public bool IsProxed { get; set; }
        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }
        public bool IsAuthenticationRequired { get; set; }
        public string UserAuth { get; set; }
        public string PasswordAuth { get; set; }
    }
}
