// Stand-in for the background service: the links of the account service and the updater (no update server here).
using System;
using IBardCoreStructure.RemoteCommunication;
using ServiceClientCommon;

namespace StandInService
{
    /// <summary>Held by reference: the client's process does not load this assembly.</summary>
    public class Urls : ServiceObject, IURLs
    {
        public string CreateAccountURL { get; set; }
        public string PasswordRecoveryURL { get; set; }
        public string HelpURL { get; set; }
        public string FAQURL { get; set; }
        public string Pricing { get; set; }
        public string UpgradeAccountType { get; set; }
        public string ToSQLServerAdditionsLinksURL { get; set; }
        public string VssErrorMoreInfoFaqURL { get; set; }
    }

    public class StaticDataProvider : ServiceObject, IStaticDataProvider
    {
        public StaticDataProvider(Urls urls)
        {
            Urls = urls;
        }

        public Urls Urls { get; private set; }

        public IURLs GetUrlsByLang()
        {
            return Urls;
        }
    }

    /// <summary>No update server can be had: a check finds no newer version.</summary>
    public class AutoUpdaterService : ServiceObject, IAutoUpdaterService
    {
        private readonly AutoupdaterState _state = new AutoupdaterState();

        public bool AutoDownloadNewVersion { get; set; }

        /// <summary>A copy, as a client over remoting gets it.</summary>
        public AutoupdaterState AutoUpdaterState
        {
            get { return new AutoupdaterState { DownloaderState = _state.DownloaderState, DownloadProgress = _state.DownloadProgress, NewestVersion = _state.NewestVersion }; }
        }

        public string MajorVersionPath
        {
            get { return null; }
        }

        public void CheckAndDownloadNow()
        {
            _state.DownloaderState = DownloaderState.NoNewerVersionAvailable;
        }
    }
}
