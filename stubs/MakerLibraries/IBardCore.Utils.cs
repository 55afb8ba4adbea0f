// Stand-in for the maker's IBardCore.Utils: opening web addresses in the user's browser.
using System.Diagnostics;

namespace IBardCore.Utils
{
    public static class General
    {
        /// <summary>Opens the address with the program the system associates with it (the browser).</summary>
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
