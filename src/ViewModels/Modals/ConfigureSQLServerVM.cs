using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.Tasks;

namespace iBardWpfClient.ViewModels.Modals
{
    /// <summary>
    /// Dialog of the settings of one SQL Server task: logon, remote folder, schedules, filter,
    /// limits. The values are written into the task as they are edited; OK saves them.
    /// </summary>
    internal class ConfigureSQLServerVM : WindowViewModel
    {
        private TaskSQLServerVM _sqlServerVM;
        private ICommand _okCommand;
        private ICommand _cancelCommand;

        public TaskSQLServerVM SQLServerVM
        {
            get { return _sqlServerVM; }
            set
            {
                Set(() => SQLServerVM, ref _sqlServerVM, value);
                RaisePropertyChanged(() => UseSqlServerAuthentication);
            }
        }

        /// <summary>
        /// The schedules that the task's row picks from, with the inherited one (id 0).
        /// </summary>
        public IList<IScheduleDescriptor> Schedules { get; set; }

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
