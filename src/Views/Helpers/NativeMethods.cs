/*
 * P/Invoke declarations for user32 and kernel32 window messaging, window checks and the tick
 * count, plus the message constants used with them.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Utils;

namespace iBardWpfClient.Views.Helpers
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Sending WM_NCLBUTTONDOWN with HT_CAPTION reports a left-button press on the window's
        /// caption area.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        public static uint WM_APP = 0x8000;
        /// <summary>
        /// An application-defined message in the WM_APP range; both values are static fields, not
        /// constants.
        /// </summary>
        public static uint WM_FORCE_REFRESH = WM_APP + 1;

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);        

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public extern static uint GetTickCount();
    }
}
