/*
 * Adds a message hook once the native window exists and, on each device-change message, calls
 * DeviceChanged on a DataContext that implements IDeviceChangeReciver.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using iBardWpfClient.Services;

namespace iBardWpfClient.Views.Windows
{
    /// <summary>
    /// The main window; it passes the system's device change notices to its view model.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const int WM_DEVICECHANGE = 0x0219;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window handle exists only from this point on, so the hook cannot be added in the
        /// constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            var reciver = DataContext as IDeviceChangeReciver;
            if (msg == WM_DEVICECHANGE && reciver != null)
            {
                reciver.DeviceChanged();
            }
            // handled stays false, so the message still gets default processing.
            return IntPtr.Zero;
        }
    }
}
