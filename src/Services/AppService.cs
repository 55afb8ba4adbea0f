/*
 * Exposes the running assembly's version and compares other versions against it, formats window
 * titles, and wraps saving of the shared application configuration so that failures are logged
 * rather than thrown.
 */
using System;
using System.Reflection;
using iBardWpfClient.Services.General;
using Utils;
using Utils.Translation;

namespace iBardWpfClient.Services
{
    public class AppService : ServiceBase
    {
        public static Version Version
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        /// <summary>
        /// Compares Major, then Minor, then Build, and ignores Revision; e.g. with this version at
        /// 2.3.5, 2.3.6 and 2.4.0 are newer, while 2.3.5 and 2.2.9 are not. The argument must not
        /// be null.
        /// </summary>
        public static bool IsNewerVersion(Version version)
        {
            var thisVersion = Version;
            if (version.Major > thisVersion.Major)
            {
                return true;
            }
            if (version.Major < thisVersion.Major)
            {
                return false;
            }
            if (version.Minor > thisVersion.Minor)
            {
                return true;
            }
            if (version.Minor < thisVersion.Minor)
            {
                return false;
            }
            if (version.Build > thisVersion.Build)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like IsNewerVersion but stops at Minor, so 2.3.9 is not newer than 2.3.1.
        /// </summary>
        public static bool IsMinorNewerVersion(Version version)
        {
            var thisVersion = Version;
            if (version.Major > thisVersion.Major)
            {
                return true;
            }
            if (version.Major < thisVersion.Major)
            {
                return false;
            }
            if (version.Minor > thisVersion.Minor)
            {
                return true;
            }
            if (version.Minor < thisVersion.Minor)
            {
                return false;
            }

            return false;
        }

        public static string GetWindowTitle(string specificTitle)
        {
            // E.g. "Backup" gives "iBard24 - Backup".
            return string.Format("{0} - {1}", "iBard24", specificTitle);
        }

        public static AppConfig AllUsersConfig
        {
            get { return AppConfig.Instance; }
        }

        public static void SaveAppConfig()
        {
            try
            {
                AppConfig.Instance.SaveAppConfig();
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex);
            }
        }
    }
}
