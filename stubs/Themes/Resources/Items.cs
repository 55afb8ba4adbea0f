// Stand-in for the maker's Themes.Resources.Items: tray icons, still and animated.
using System.Collections.Generic;

namespace Themes.Resources.Items
{
    /// <summary>
    /// A still tray icon.
    /// </summary>
    public class Icon
    {
        public System.Drawing.Icon StaticIcon { get; set; }
    }

    /// <summary>
    /// A tray icon with animation frames shown Interval milliseconds apart; StaticIcon is shown
    /// when the animation ends. A cyclic animation starts again after its last frame.
    /// </summary>
    public class AnimatedIcon : Icon
    {
        public AnimatedIcon()
        {
            Icons = new List<System.Drawing.Icon>();
        }

        public List<System.Drawing.Icon> Icons { get; private set; }

        public int IconsCount
        {
            get { return Icons.Count; }
        }

        public int Interval { get; set; }

        public bool Cyclic { get; set; }
    }
}
