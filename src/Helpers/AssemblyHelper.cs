using System.IO;
using System.Reflection;

namespace iBardWpfClient.Helpers
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// The folder that holds the client's program file.
        /// </summary>
        public static string GetInstallationPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
