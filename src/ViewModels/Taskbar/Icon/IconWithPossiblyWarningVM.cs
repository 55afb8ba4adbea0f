/*
 * Icon view model with a warning flag. Every assignment to IsWarningVisible raises Setted, even
 * when the value does not change.
 */
namespace iBardWpfClient.ViewModels.Taskbar.Icon
{
    public class IconWithPossiblyWarningVM : IconVM
    {
        #region CtorsMethods / Methods / Properties

        private bool _warningVisible;

        public bool IsWarningVisible
        {
            get { return _warningVisible; }
            set
            {
                _warningVisible = value;
                InvokeSetted();
            }
        }
        #endregion
    }
}
