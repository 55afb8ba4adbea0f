using System.Diagnostics;

namespace iBardWpfClient.Helpers
{
    /// <summary>
    /// Starts outside programs for the client.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Hands the address (a web address or a file) to the shell, which opens it with the
        /// program registered for it.
        /// </summary>
        public static void OpenBrowser(string address)
        {
            Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
        }
    }
}
