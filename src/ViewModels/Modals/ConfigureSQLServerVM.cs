using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.Tasks;
using Unity;

namespace iBardWpfClient.ViewModels.Modals
{
    /// <summary>
    /// Dialog of the settings of one SQL Server task: logon, remote folder, schedules, filter,
    /// limits. The values are written into the task as they are edited; OK saves them.
    /// </summary>
    internal class ConfigureSQLServerVM : WindowViewModel
    {
        private SchedulesService _schedulesService;
        private TaskSQLServerVM _sqlServerVM;
        private ICommand _okCommand;
        private ICommand _cancelCommand;

        [InjectionMethod]
        public void Inject(SchedulesService schedulesService)
        {
            _schedulesService = schedulesService;
        }

        public TaskSQLServerVM SQLServerVM
        {
            get { return _sqlServerVM; }
            set
            {
                Set(() => SQLServerVM, ref _sqlServerVM, value);
                RaisePropertyChanged(() => UseSqlServerAuthentication);
            }
        }

        public IList<IScheduleDescriptor> Schedules
        {
            get { return _schedulesService.SQLServersScheduleDatas; }
        }

        /// <summary>
        /// SQL Server logon with login and password; otherwise Windows logon.
        /// </summary>
        public bool UseSqlServerAuthentication
        {
            get { return _sqlServerVM != null && _sqlServerVM.AuthenticationType == AuthenticationType.SqlServer; }
            set
            {
                _sqlServerVM.AuthenticationType = value ? AuthenticationType.SqlServer : AuthenticationType.Windows;
                RaisePropertyChanged(() => UseSqlServerAuthentication);
            }
        }

        public ICommand OkCommand
        {
            get
            {
                return LazyInit(ref _okCommand, () => new RelayCommand(() =>
                {
                    _sqlServerVM.Save();
                    DialogResult = true;
                    Close();
                }));
            }
        }

        public ICommand CancelCommand
        {
            get { return LazyInit(ref _cancelCommand, () => new RelayCommand(Close)); }
        }

        protected override void OnOpen()
        {
            RaisePropertyChanged(() => Schedules);
        }
    }
}
