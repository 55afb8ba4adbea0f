/*
 * Builds three icon objects once, in static initializers, and exposes them through read-only
 * properties. Two are static icons and one is an animated icon with its own static image plus two
 * frames; every image is a new 16×16 bitmap icon.
 */
using System.Drawing;
using Themes.Resources.Items;

namespace iBardWpfClient.Views.Taskbar.Icon
{
    /// <summary>
    /// The tray icon's images, one per icon state (see IconVMsStorage); blank placeholders.
    /// </summary>
    public static class IconsStorage
    {
        private static readonly Themes.Resources.Items.Icon _mainIcon = new Themes.Resources.Items.Icon { StaticIcon = CreateBlankIcon() };
        private static readonly Themes.Resources.Items.Icon _disabledIcon = new Themes.Resources.Items.Icon { StaticIcon = CreateBlankIcon() };
        /// <summary>
        /// Built by a helper because the animated icon needs frames added after it is constructed.
        /// </summary>
        private static readonly AnimatedIcon _logingInProgressIcon = CreateAnimatedIcon();

        public static Themes.Resources.Items.Icon MainIcon
        {
            get { return _mainIcon; }
        }

        public static Themes.Resources.Items.Icon DisabledIcon
        {
            get { return _disabledIcon; }
        }

        public static AnimatedIcon LogingInProgressIcon
        {
            get { return _logingInProgressIcon; }
        }

        private static AnimatedIcon CreateAnimatedIcon()
        {
            var icon = new AnimatedIcon { StaticIcon = CreateBlankIcon(), Interval = 200, Cyclic = true };
            icon.Icons.Add(CreateBlankIcon());
            icon.Icons.Add(CreateBlankIcon());
            return icon;
        }

        private static System.Drawing.Icon CreateBlankIcon()
        {
            using (var bitmap = new Bitmap(16, 16))
            {
                // GetHicon makes a separate icon handle, so disposing the bitmap when the using
                // block ends leaves the returned icon usable.
                return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
            }
        }
    }
}
