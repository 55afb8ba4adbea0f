/*
 * Runs a frame animation for an icon on a background thread, and lets callers stop it and wait
 * until it has ended. StartAnimation first stops any running animation. It then starts a thread
 * that advances frames through MoveNext and sleeps the icon's interval between them. The thread
 * ends when the animation is stopped, runs out of frames or reaches the timeout. Each frame and
 * the final still icon reach subclasses through OnIconChanged, and one lock object with Monitor
 * wait and pulse ties the starting and stopping callers to the end of the animating thread.
 */
using System;
using System.Threading;

namespace iBardWpfClient.Views.Taskbar.Icon
{
    using Themes.Resources.Items;
    using Icon = System.Drawing.Icon;


    public abstract class AnimationController
    {
        #region Members
       
        /// <summary>
        /// Monitor.Wait and PulseAll on this object let a caller block until the animating thread's
        /// finally block has run.
        /// </summary>
        private readonly object _animationLock = new object();

        private int _step;
        private Thread _animatingThread;
        private bool _animationInProgress;

        #endregion

        #region Methods

        public void StopAnimation()
        {
            lock (_animationLock)
            {
                if (this.IsAnimationInProgress)
                {
                    this.IsAnimationInProgress = false;
                    // Wait releases the lock so the animating thread can enter its finally block,
                    // and returns only after that block has set the still icon and pulsed.
                    Monitor.Wait(_animationLock);
                }
            }
        }

        public void StartAnimation(AnimatedIcon animatedIcon, TimeSpan? autoStopAnimationTimeout)
        {
            lock (_animationLock)
            {
                if (this.IsAnimationInProgress && _animatingThread != null)
                {
                    this.IsAnimationInProgress = false;
                    Monitor.Wait(_animationLock);
                }

                // Set before the thread starts, so a stop or start that comes right after waits for
                // it. The flag is read and cleared across threads without the lock, so a stop may
                // take effect one interval late.
                this.IsAnimationInProgress = true;

                this._animatingThread = new Thread(delegate()
                {
                    try
                    {
                        this.Step = 0;

                        long elapsedMilliseconds = 0;

                        // A null timeout becomes long.MaxValue, so the loop then ends only on a
                        // stop or on the last frame.
                        long aumaticStopAnimationTimeoutMilliseconds =
                            autoStopAnimationTimeout.HasValue
                                ? (long)autoStopAnimationTimeout.Value.TotalMilliseconds : long.MaxValue;

                        while (IsAnimationInProgress)
                        {
                            // Elapsed time is the sum of intervals, not measured time: with a 200
                            // ms interval and a 1 s timeout, five frames are shown before this
                            // breaks.
                            if (elapsedMilliseconds >= aumaticStopAnimationTimeoutMilliseconds)
                            {
                                break;
                            }

                            bool canMoveNext = this.MoveNext(animatedIcon);
                            if (canMoveNext == false)
                            {
                                break;
                            }

                            Thread.Sleep(animatedIcon.Interval);
                            elapsedMilliseconds += animatedIcon.Interval;
                        }
                    }
                    finally
                    {
                        // Also runs when a frame throws; ending the animation shows the still icon
                        // and then wakes every caller waiting on the lock.
                        lock (_animationLock)
                        {
                            _animationInProgress = false;
                            this.OnIconChanged(animatedIcon.StaticIcon);

                            Monitor.PulseAll(_animationLock);
                        }
                    }
                });

                // A background thread does not keep the process alive if the application exits
                // mid-animation.
                _animatingThread.IsBackground = true;
                _animatingThread.Start();
            }
            
        }

        /// <summary>
        /// Advances before showing, so after Step is reset to 0 the first frame shown is index 1.
        /// With three icons, a non-cyclic run shows 1 and 2 and then returns false, while a cyclic
        /// run shows 1, 2, 0, 1 and so on.
        /// </summary>
        public bool MoveNext(AnimatedIcon animatedIcon)
        {
            _step++;

            if(_step == animatedIcon.IconsCount)
            {
                if(animatedIcon.Cyclic)
                {
                    _step = 0;
                }
                else
                {
                    return false;
                }
            }

            this.OnIconChanged(animatedIcon.Icons[_step]);

            return true;
        }


        public abstract void OnIconChanged(Icon icon);

        #endregion

        #region Properties

        public int Step
        {
            get
            {
                return _step;
            }
            protected set
            {
                _step = value;
            }
        }

        public bool IsAnimationInProgress
        {
            get
            {
                return _animationInProgress;
            }
            protected set
            {
                _animationInProgress = value;
            }
        }

        #endregion


    }

}
