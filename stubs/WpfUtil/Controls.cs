// Stand-in for the maker's WpfUtil.Controls: the plain controls that the views use and an animated scroller.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace WpfUtil.Controls
{
    public class ButtonWithImage : Button
    {
    }

    public class ToggleImageButton : ToggleButton
    {
    }

    public class HintTextBox : TextBox
    {
    }

    public class AnimatedImage : Image
    {
    }

    /// <summary>
    /// One element of a breadcrumb path; a click runs the action given at construction.
    /// </summary>
    public class BreadcrumbButton : Button
    {
        private readonly Action _onClick;

        public BreadcrumbButton(Action onClick)
        {
            _onClick = onClick;
        }

        public string TextContent
        {
            get { return Content as string; }
            set { Content = value; }
        }

        protected override void OnClick()
        {
            base.OnClick();
            _onClick();
        }
    }

    /// <summary>
    /// Scrolls a ScrollViewer vertically to a target offset, smoothly over the given duration.
    /// </summary>
    public class ScrollViewerAnimator
    {
        /// <summary>
        /// Default duration of one scroll, in seconds.
        /// </summary>
        public const double DefaultDurationLogical = 0.2;

        private static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached(
            "AnimatedVerticalOffset", typeof(double), typeof(ScrollViewerAnimator),
            new PropertyMetadata(0.0, (d, e) => ((ScrollViewer)d).ScrollToVerticalOffset((double)e.NewValue)));

        private readonly ScrollViewer _scrollViewer;
        private readonly Duration _duration;

        public ScrollViewerAnimator(ScrollViewer scrollViewer, double durationSeconds)
        {
            _scrollViewer = scrollViewer;
            _duration = new Duration(TimeSpan.FromSeconds(durationSeconds));
        }

        /// <summary>
        /// Scrolls up to the offset, not beyond the top.
        /// </summary>
        public void Up(double offset, bool animate)
        {
            ScrollTo(Math.Max(0, offset), animate);
        }

        /// <summary>
        /// Scrolls down to the offset, not beyond the bottom.
        /// </summary>
        public void Down(double offset, bool animate)
        {
            ScrollTo(Math.Min(_scrollViewer.ScrollableHeight, offset), animate);
        }

        private void ScrollTo(double offset, bool animate)
        {
            if (!animate)
            {
                _scrollViewer.BeginAnimation(VerticalOffsetProperty, null);
                _scrollViewer.ScrollToVerticalOffset(offset);
                return;
            }
            var animation = new DoubleAnimation(_scrollViewer.VerticalOffset, offset, _duration)
            {
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            _scrollViewer.BeginAnimation(VerticalOffsetProperty, animation);
        }
    }
}
