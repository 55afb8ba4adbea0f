// Stand-in for the background service: the links of the account service and the updater (the update server is the seed data).
using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;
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

    public partial class ServiceData
    {
        /// <summary>The version that the update server offers, or null.</summary>
        public Version OfferedVersion { get; private set; }

        /// <summary>The installer of the offered version.</summary>
        public string Installer { get; private set; }

        /// <summary>The oldest client version that the service admits, or null where it admits any.</summary>
        public Version OldestAdmittedVersion { get; private set; }

        /// <summary>The optional update element: the offered version with its installer (from the data file's folder), the oldest version admitted.</summary>
        private static void LoadUpdate(ServiceData data, XElement service, string folder)
        {
            XElement update = service.Element("update") ?? new XElement("update");
            string offered = (string)update.Attribute("version"), oldest = (string)update.Attribute("oldestAdmitted");
            data.OfferedVersion = offered == null ? null : new Version(offered);
            data.Installer = offered == null ? null : Path.Combine(folder, (string)update.Attribute("installer"));
            data.OldestAdmittedVersion = oldest == null ? null : new Version(oldest);
        }
    }

    /// <summary>
    /// The update server is the seed data: a check finds the version it offers where that is newer
    /// than the client's, and the download copies its installer into the service's data folder.
    /// </summary>
    public class AutoUpdaterService : ServiceObject, IAutoUpdaterService
    {
        private const int Parts = 10;
        private readonly AutoupdaterState _state = new AutoupdaterState();
        private readonly ServiceAdministrator _administrator;
        private volatile bool _autoDownload;
        private volatile string _downloaded;
        private bool _downloading;

        public AutoUpdaterService(ServiceAdministrator administrator)
        {
            _administrator = administrator;
        }

        /// <summary>Turned on, the service checks and downloads by itself.</summary>
        public bool AutoDownloadNewVersion
        {
            get { return _autoDownload; }
            set
            {
                _autoDownload = value;
                if (value)
                {
                    CheckAndDownloadNow();
                }
            }
        }

        /// <summary>A copy, as a client over remoting gets it.</summary>
        public AutoupdaterState AutoUpdaterState
        {
            get { lock (_state) return new AutoupdaterState { DownloaderState = _state.DownloaderState, DownloadProgress = _state.DownloadProgress, NewestVersion = _state.NewestVersion }; }
        }

        /// <summary>The downloaded installer, or null.</summary>
        public string MajorVersionPath
        {
            get { return _downloaded; }
        }

        /// <summary>A newer version is made known at once and downloaded in the background; one under way or downloaded is not fetched again.</summary>
        public void CheckAndDownloadNow()
        {
            Version offered = _administrator.Data.OfferedVersion;
            lock (_state)
            {
                if (_downloading || _state.DownloaderState == DownloaderState.NewVersionDownloaded)
                {
                    return;
                }
                if (offered == null || offered <= ServiceAdministrator.ClientVersion)
                {
                    _state.DownloaderState = DownloaderState.NoNewerVersionAvailable;
                    return;
                }
                _state.NewestVersion = offered;
                _state.DownloaderState = DownloaderState.NewerVersionAvailable;
                _downloading = true;
            }
            new Thread(Download) { IsBackground = true }.Start();
        }

        /// <summary>Copies the installer a part at a time, the progress showing; a failed copy leaves the version available to try again.</summary>
        private void Download()
        {
            string installer = _administrator.Data.Installer;
            string target = Path.Combine(_administrator.SharedDataDirectory, Path.GetFileName(installer));
            try
            {
                byte[] content = File.ReadAllBytes(installer);
                using (FileStream copy = File.Create(target))
                {
                    for (int part = 0; part < Parts; part++)
                    {
                        SetState(DownloaderState.Waiting, part * 100 / Parts);
                        int from = content.Length * part / Parts;
                        copy.Write(content, from, content.Length * (part + 1) / Parts - from);
                        Thread.Sleep(100);
                    }
                }
                _downloaded = target;
                SetState(DownloaderState.NewVersionDownloaded, 100);
                _administrator.Report("new version downloaded: " + target);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                SetState(DownloaderState.NewerVersionAvailable, 0);
                _administrator.Report("the new version could not be downloaded: " + ex.Message);
            }
        }

        /// <summary>The download is over once it leaves the waiting state.</summary>
        private void SetState(DownloaderState state, int progress)
        {
            lock (_state)
            {
                _state.DownloaderState = state;
                _state.DownloadProgress = progress;
                _downloading = state == DownloaderState.Waiting;
            }
        }
    }
}
