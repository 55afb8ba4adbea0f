/*
 * Static holder of three icon view models, each created once when the type initializes. Every
 * caller therefore gets the same instance and subscribes to the same events.
 */
namespace iBardWpfClient.ViewModels.Taskbar.Icon
{
    /// <summary>
    /// Storage contains icon viewModels.
    /// </summary>
    public static class IconVMsStorage
    {
        static readonly IconWithPossiblyWarningVM _mainIconVM = new IconWithPossiblyWarningVM();
        public static IconWithPossiblyWarningVM MainIconVM
        {
            get { return _mainIconVM; }
        }

        static readonly AnimatedIconVM _logingInProgressIconVM = new AnimatedIconVM();
        public static AnimatedIconVM LogingInProgressIconVM
        {
            get { return _logingInProgressIconVM; }
        }

        static readonly IconWithPossiblyWarningVM _disabledIconVm = new IconWithPossiblyWarningVM();
        public static IconWithPossiblyWarningVM DisabledIconVM
        {
            get { return _disabledIconVm; }
        }
    }
}
