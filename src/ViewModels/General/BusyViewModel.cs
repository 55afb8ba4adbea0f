using System;

namespace iBardWpfClient.ViewModels.General
{
    /// <summary>
    /// A workspace view model that shows itself busy while its background operations run.
    /// </summary>
    public abstract class BusyViewModel : BaseViewModel
    {
        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(() => IsBusy, ref _isBusy, value); }
        }

        protected void PerformBackgroundBusyOperation(Action operation, Action callback = null)
        {
            IsBusy = true;
            PerformBackgroundOperation(operation, () =>
            {
                IsBusy = false;
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
