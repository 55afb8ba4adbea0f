using System.IO;
using System.Reflection;

namespace iBardWpfClient.Helpers
{
    /// <summary>
    /// Facts about the installed client.
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// The folder that the client's executable was started from.
        /// </summary>
        public static string GetInstallationPath()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(AssemblyHelper).Assembly;
            return Path.GetDirectoryName(assembly.Location);
        }
    }
}
