// Stand-in for the maker's Utils.Helpers: the identity of the current user and machine, and the OS version.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace Utils.Helpers
{
    public static class WindowsPrincipalHelper
    {
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>The SID of the current user on Windows; elsewhere a stable id made from the user name.</summary>
        public static string UserSid
        {
            get
            {
                if (IsWindows)
                {
                    using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                    {
                        if (identity.User != null) return identity.User.Value;
                    }
                }
                return MadeUpSid(Environment.MachineName + "\\" + Environment.UserName);
            }
        }

        /// <summary>The SID of this machine: on Windows the user's SID without its last part when
        /// the user is local; elsewhere a stable id made from the machine name.</summary>
        public static string MachineSid
        {
            get
            {
                if (IsWindows && string.Equals(Environment.UserDomainName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    string userSid = UserSid;
                    return userSid.Substring(0, userSid.LastIndexOf('-'));
                }
                return MadeUpSid(Environment.MachineName);
            }
        }

        /// <summary>DOMAIN\user of the current user.</summary>
        public static string Name
        {
            get { return Environment.UserDomainName + "\\" + Environment.UserName; }
        }

        private static string MadeUpSid(string name)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant()));
                return "S-1-5-21-" + string.Join("-", Enumerable.Range(0, 4).Select(i => BitConverter.ToUInt32(hash, i * 4).ToString()));
            }
        }
    }

    public static class WindowsVersioning
    {
        /// <summary>True on Windows Vista (6.0) and later.</summary>
        public static bool IsSystemHigherThanWindowsXP()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major >= 6;
        }
    }
}
