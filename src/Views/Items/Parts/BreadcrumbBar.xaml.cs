/*
 * Shows the opened tree node's path as a row of breadcrumb buttons and fits them to the available
 * width. While loaded, the control listens to Helper and rebuilds the buttons whenever the opened
 * node changes. Each button carries an action that asks Helper to find and open the node for its
 * prefix of the path. Measuring collapses leading buttons that don't fit, restores trailing ones
 * when there is room, and shows HidePath while any button is hidden.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using WpfUtil.Controls;
using iBardWpfClient.ViewModels.Items.Tree;

namespace iBardWpfClient.Views.Items.Parts
{
    /// <summary>
    /// Interaction logic for BreadcrumbBar.xaml
    /// </summary>
    public partial class BreadcrumbBar : UserControl
    {
        public BreadcrumbBar()
        {
            InitializeComponent();

            PathButtons = new ObservableCollection<BreadcrumbButton>();
            // The collection is bound once, so later Clear and Add calls update the display
            // without reassigning ItemsSource.
            PathControl.ItemsSource = PathButtons;

            // Helper is read at load time, so it must be set before the control loads; the
            // subscription lasts only while loaded.
            Loaded += (r, t) =>
            {
                    Helper.CurrentlyOpendNodeChanged += OnHelperOpendNodeChanged;
            };
            Unloaded += (r, t) =>
            {
                    Helper.CurrentlyOpendNodeChanged -= OnHelperOpendNodeChanged;
            };
        }

        /// <summary>
        /// Path buttons collection
        /// </summary>
        public ObservableCollection<BreadcrumbButton> PathButtons
        {
            get;
            set;
        }

        /// <summary>
        /// Current ViewModel helper
        /// </summary>
        public ITreeIBardTreePathHelper Helper
        {
            get;
            set;
        }

        /// <summary>
        /// Switches buttons for current opend tree node
        /// </summary>
        private void OnHelperOpendNodeChanged(object sender, EventArgs e)
        {
            // A null opened node leaves the current buttons unchanged.
            if (Helper.CurrentlyOpendNode != null)
                CreatePath(Helper.CurrentlyOpendNode.RemotePath.Elements);
        }

        /// <summary>
        /// Creates buttons for specified path
        /// </summary>
        public void CreatePath(string[] path)
        {
            PathButtons.Clear();

            // Element 0 of the path gets no button.
            int offset = 1;
            for (int i = offset; i < path.Count(); i++)
            {
                // Copying i gives each closure its own count; the for-loop variable is shared by
                // all iterations.
                int count = i;
                var but = new BreadcrumbButton(() =>
                {
                    // Example: for path {a,b,c,d}, the button for c (i=2) looks up {b,c}.
                    Helper.CurrentlyOpendNode = Helper.FindNode(path.Skip(offset).Take(count).ToList());
                })
                { TextContent = path[i] };

                PathButtons.Add(but);
            }
        }

        /// <summary>
        /// Adjust path buttons widths to control size
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // Totals the desired widths of all buttons; 8 units of padding are reserved from the
            // constraint.
            double width = PathButtons.Sum((breadcrumgButton) => { return breadcrumgButton.DesiredSize.Width; });
            int padding = 8;

            if (width > constraint.Width - padding)
            {
                // hide buttons from the beginning if buttons widths to big to fit the area
                int i = 0;
                // Collapses buttons from the start, subtracting each width, until the rest fits or
                // none remain.
                while (width > constraint.Width - padding && i < this.PathButtons.Count)
                {
                    width -= this.PathButtons[i].DesiredSize.Width;
                    this.PathButtons[i].Visibility = System.Windows.Visibility.Collapsed;
                    i++;
                }
            }
            else
            {
                // show hided buttons from the end if free space left
                for (int i = this.PathButtons.Count - 1; i >= 0; i--)
                {
                    // Only collapsed buttons are reconsidered; the first that doesn't fit stays
                    // collapsed and stops the scan.
                    if (this.PathButtons[i].Visibility == System.Windows.Visibility.Collapsed)
                    {
                        this.PathButtons[i].Visibility = System.Windows.Visibility.Visible;
                        if (width + this.PathButtons[i].DesiredSize.Width < constraint.Width - padding)
                        {
                            this.PathButtons[i].Visibility = System.Windows.Visibility.Visible;
                            width += this.PathButtons[i].DesiredSize.Width;
                        }
                        else
                        {
                            this.PathButtons[i].Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        }
                    }
                }
            }

            // HidePath is visible when at least one button is collapsed.
            HidePath.Visibility = PathButtons.Count((a) => { return a.Visibility == System.Windows.Visibility.Collapsed; }) > 0 ?
                System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            return base.MeasureOverride(constraint);
        }
    }
}
