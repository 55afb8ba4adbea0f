using System.Diagnostics;

namespace iBardWpfClient.Helpers
{
    /// <summary>
    /// Starts other programs for the client.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Opens the address or file with the program the system associates with it (the browser
        /// for a web address, the installer for a downloaded setup file).
        /// </summary>
        public static void OpenBrowser(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
    }
}
