/*
 * Loads the link URL set from the administrator's static data provider the first time LinkUrls is
 * read, then caches it. The lock makes concurrent readers wait for a single load. A load that
 * fails with one of the three caught exception types is only logged: the getter returns the
 * current value, null if nothing was ever loaded, and the next read tries again. After one success
 * the URLs are never reloaded.
 */
using System.Net.Sockets;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.RemoteCommunication.Exceptions;
using iBardWpfClient.Services.General;
using Unity;
using ServiceClientCommon;
using Utils;

namespace iBardWpfClient.Services
{
    public class LinksService : ServiceBase
    {
        private IServiceAdministrator _serviceAdministrator;
        private IURLs _linkUrls;
        private bool _loadedFromWs;
        private readonly object _lockObject = new object();

        [InjectionMethod]
        public void Inject(IServiceAdministrator serviceAdministrator)
        {
            _serviceAdministrator = serviceAdministrator;
        }

        public IURLs LinkUrls
        {
            get
            {
                lock (_lockObject)
                {
                    if (!_loadedFromWs)
                        LoadLinkUrls();

                    return _linkUrls;
                }
            }
        }

        #region [private] Methods

        private void LoadLinkUrls()
        {
            try
            {
                IURLs urls = _serviceAdministrator.StaticDataProvider.GetUrlsByLang();
                _linkUrls = urls;
                // The flag is set only after the call returns, so any failure leaves it false.
                // Exception types other than the three caught here propagate to whoever reads
                // LinkUrls.
                _loadedFromWs = true;
            }
            catch (RemoteException exception)
            {
                Logger.WriteException(exception);
            }
            catch (SocketException exception)
            {
                Logger.WriteException(exception);
            }
            catch (LinkURLsNotFoundException exception)
            {
                Logger.WriteException(exception);
            }
        }

        #endregion
    }
}
