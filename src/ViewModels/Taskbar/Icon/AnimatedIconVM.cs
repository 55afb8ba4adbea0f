/*
 * StartAnimation and StopAnimation only raise AnimationStarted and AnimationStopped; subscribers
 * do the actual animating, and with no subscribers both calls do nothing.
 */
using System;

namespace iBardWpfClient.ViewModels.Taskbar.Icon
{
    public class AnimatedIconVM : IconVM
    {
        public void StartAnimation()
        {
            OnAnimationStarted();
        }

        public void StopAnimation()
        {
            OnAnimationStopped();
        }

        #region AnimationStarted

        public event EventHandler AnimationStarted;

        public void OnAnimationStarted()
        {
            // Subscribers are checked first, because invoking a null event delegate throws.
            if(AnimationStarted != null)
            {
                AnimationStarted(this, EventArgs.Empty);
            }
        }

        #endregion

        #region AnimationStopped

        public event EventHandler AnimationStopped;

        public void OnAnimationStopped()
        {
            if(AnimationStopped != null)
            {
                AnimationStopped(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
