/*
 * Tray popup with a ClickCount dependency property (default 0) and a button that closes it.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace iBardWpfClient.Views.Taskbar.Icon
{
    /// <summary>
    /// Interaction logic for TaskbarIconPopup.xaml
    /// </summary>
    public partial class TaskbarIconPopup : Popup
    {
        public static readonly DependencyProperty ClickCountProperty =
            DependencyProperty.Register(
            "ClickCount",
            typeof(int),
            typeof(TaskbarIconPopup),
            new FrameworkPropertyMetadata(0));

        public int ClickCount
        {
            get { return (int)this.GetValue(ClickCountProperty); }
            set { this.SetValue(ClickCountProperty, value); }
        }

        public TaskbarIconPopup()
        {
            this.InitializeComponent();

            // AllowsTransparency lets the content be transparent, and AbsolutePoint places the
            // popup at screen coordinates given by its offsets. With StaysOpen false, a mouse
            // click outside the popup closes it.
            this.AllowsTransparency = true;
            this.PopupAnimation = PopupAnimation.None;
            this.Placement = PlacementMode.AbsolutePoint;
            this.StaysOpen = false;
        }

        private void ClosePopupButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
        }
    }
}
