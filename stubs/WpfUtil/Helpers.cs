// Stand-in for the maker's WpfUtil.Helpers: GUI-thread calls, the plan curtain, shell icons, image and visual-tree helpers.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfUtil.Helpers
{
    /// <summary>
    /// Runs work on the GUI thread. Without a running WPF application (tests, Mono) the work runs
    /// inline on the caller's thread.
    /// </summary>
    public static class GUICommons
    {
        /// <summary>
        /// Decided once: Invoke names no WPF type, so it loads where PresentationFramework is absent.
        /// </summary>
        private static readonly bool IsWpfAvailable = Type.GetType(
            "System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
            false) != null;

        /// <summary>
        /// Runs the action synchronously: through the application's Dispatcher when an application
        /// runs, otherwise inline.
        /// </summary>
        public static void Invoke(Action action)
        {
            if (!IsWpfAvailable || !InvokeOnApplicationDispatcher(action))
                action();
        }

        /// <summary>
        /// Returns false when no application runs, leaving the action to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool InvokeOnApplicationDispatcher(Action action)
        {
            Application application = Application.Current;
            if (application == null)
                return false;
            if (application.Dispatcher.CheckAccess())
                action();
            else
                application.Dispatcher.Invoke(action);
            return true;
        }

        /// <summary>
        /// Shows the window, restores it when minimized and brings it to the front.
        /// </summary>
        public static void ShowAndActivate(Window window)
        {
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Show();
            window.Activate();
        }
    }

    /// <summary>
    /// Guards actions that the account's plan may not include. The availability answer comes from
    /// the caller; this class never grants a feature.
    /// </summary>
    public class CurtainController
    {
        private readonly Action _unavailableAction;
        private readonly string _changePlanUrl;

        /// <param name="unavailableAction">Runs instead of a refused action, so the view can offer the plan change.</param>
        /// <param name="changePlanUrl">Page where the plan is changed.</param>
        public CurtainController(Action unavailableAction, string changePlanUrl)
        {
            _unavailableAction = unavailableAction;
            _changePlanUrl = changePlanUrl;
        }

        /// <summary>
        /// Runs the action when the feature is available, otherwise the unavailable action.
        /// </summary>
        public void PerformPotientallyUnavailableAction(bool isAvailable, Action action)
        {
            if (isAvailable)
                action();
            else
                _unavailableAction();
        }

        public void PerformPotientallyUnavailableAction(Func<bool> isAvailable, Action action)
        {
            PerformPotientallyUnavailableAction(isAvailable(), action);
        }

        /// <summary>
        /// Opens the plan-change page in the browser.
        /// </summary>
        public void ChangePlanAction()
        {
            if (!string.IsNullOrEmpty(_changePlanUrl))
                Process.Start(_changePlanUrl);
        }
    }

    public enum ShellIconSize
    {
        Small,
        Large,
        ExtraLarge
    }

    /// <summary>
    /// Icons of the shell (drives, desktop, documents, computer) at one size, read from the
    /// system image list.
    /// </summary>
    public class CommonIcons
    {
        private const uint SiidDrive35 = 6, SiidDriveRemove = 7, SiidDriveFixed = 8, SiidDriveNet = 9,
            SiidDriveNetDisabled = 10, SiidDriveCd = 11, SiidDriveRam = 12;
        private const int CsidlDesktop = 0x0000, CsidlPersonal = 0x0005, CsidlDrives = 0x0011;

        private readonly ShellIconSize _size;

        public CommonIcons(ShellIconSize size)
        {
            _size = size;
        }

        public BitmapSource CdDriveIcon { get { return StockIcon(SiidDriveCd); } }
        public BitmapSource FixedDriveIcon { get { return StockIcon(SiidDriveFixed); } }
        public BitmapSource FloppyDriveIcon { get { return StockIcon(SiidDrive35); } }
        public BitmapSource NetworkDriveIcon { get { return StockIcon(SiidDriveNet); } }
        public BitmapSource UnavaliableNetworkDriveIcon { get { return StockIcon(SiidDriveNetDisabled); } }
        public BitmapSource RamDriveIcon { get { return StockIcon(SiidDriveRam); } }
        public BitmapSource RemovableDriveIcon { get { return StockIcon(SiidDriveRemove); } }
        public BitmapSource DesktopIcon { get { return SpecialFolderIcon(CsidlDesktop); } }
        public BitmapSource MyDocumentsIcon { get { return SpecialFolderIcon(CsidlPersonal); } }
        public BitmapSource MyComputerIcon { get { return SpecialFolderIcon(CsidlDrives); } }

        private BitmapSource StockIcon(uint stockIconId)
        {
            var info = new ShStockIconInfo { cbSize = (uint)Marshal.SizeOf(typeof(ShStockIconInfo)) };
            Marshal.ThrowExceptionForHR(SHGetStockIconInfo(stockIconId, ShgsiSysIconIndex, ref info));
            return FromSystemImageList(info.iSysImageIndex);
        }

        private BitmapSource SpecialFolderIcon(int csidl)
        {
            IntPtr pidl;
            Marshal.ThrowExceptionForHR(SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out pidl));
            try
            {
                var info = new ShFileInfo();
                SHGetFileInfo(pidl, 0, ref info, (uint)Marshal.SizeOf(typeof(ShFileInfo)), ShgfiPidl | ShgfiSysIconIndex);
                return FromSystemImageList(info.iIcon);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pidl);
            }
        }

        private BitmapSource FromSystemImageList(int index)
        {
            int list = _size == ShellIconSize.Small ? ShilSmall : _size == ShellIconSize.Large ? ShilLarge : ShilExtraLarge;
            Guid imageListId = ImageListInterfaceId;
            IntPtr imageList;
            Marshal.ThrowExceptionForHR(SHGetImageList(list, ref imageListId, out imageList));
            IntPtr icon = ImageList_GetIcon(imageList, index, IldTransparent);
            if (icon == IntPtr.Zero)
                return null;
            try
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            finally
            {
                DestroyIcon(icon);
            }
        }

        private const uint ShgsiSysIconIndex = 0x4000, ShgfiSysIconIndex = 0x4000, ShgfiPidl = 0x8, IldTransparent = 0x1;
        private const int ShilLarge = 0, ShilSmall = 1, ShilExtraLarge = 2;
        private static readonly Guid ImageListInterfaceId = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct ShStockIconInfo
        {
            public uint cbSize;
            public IntPtr hIcon;
            public int iSysImageIndex;
            public int iIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szPath;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct ShFileInfo
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
        }

        [DllImport("shell32.dll")]
        private static extern int SHGetStockIconInfo(uint siid, uint uFlags, ref ShStockIconInfo psii);

        [DllImport("shell32.dll")]
        private static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, out IntPtr ppidl);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(IntPtr pidl, uint dwFileAttributes, ref ShFileInfo psfi, uint cbFileInfo, uint uFlags);

        [DllImport("shell32.dll", EntryPoint = "#727")]
        private static extern int SHGetImageList(int iImageList, ref Guid riid, out IntPtr ppv);

        [DllImport("comctl32.dll")]
        private static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, uint flags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
    }

    public static class ImageHelper
    {
        /// <summary>
        /// Decodes encoded image bytes (PNG, JPEG, ...) into a frozen image; null or empty bytes give null.
        /// </summary>
        public static BitmapImage ConvertToBitmapImage(byte[] imageBytes)
        {
            if (imageBytes == null || imageBytes.Length == 0)
                return null;
            var image = new BitmapImage();
            using (var stream = new MemoryStream(imageBytes))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
    }

    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The nearest ancestor of the given type in the visual tree (the logical parent where there
        /// is no visual one), or null.
        /// </summary>
        public static T GetAscestor<T>(this FrameworkElement element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                DependencyObject parent = current is Visual ? VisualTreeHelper.GetParent(current) : null;
                current = parent ?? LogicalTreeHelper.GetParent(current);
                if (current is T)
                    return (T)current;
            }
            return null;
        }

        /// <summary>
        /// The first descendant of the given type, searched depth-first after applying templates, or null.
        /// </summary>
        public static Visual GetDescendantByType(this Visual element, Type type)
        {
            if (element == null)
                return null;
            if (type.IsInstanceOfType(element))
                return element;
            var frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
                frameworkElement.ApplyTemplate();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual found = GetDescendantByType(VisualTreeHelper.GetChild(element, i) as Visual, type);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
