/*
 * Wraps one stored set of authentication credentials for display in a list, exposing its login,
 * whether it is the default, and the credentials object itself. Removal is handed to the owner:
 * the RemoveProfile command calls whatever RemoveAction has been assigned and passes this item.
 * ToString returns the login, so a list that shows items as text shows the login.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Items
{
    public class SavedCredentialsVM : BaseViewModel
    {
        public delegate void CredentialAction(SavedCredentialsVM vm);

        #region Commands
        public ICommand RemoveProfile
        {
            get
            {
                return LazyInit(ref _removeProfileCommand, () =>
                    new RelayCommand(() =>
                        {
                            // With no RemoveAction assigned, the command still runs but has no
                            // effect.
                            if (RemoveAction != null)
                                RemoveAction.Invoke(this);
                        }));
            }
        }
        #endregion

        public SavedCredentialsVM(IAuthCredentials savedCredentials, bool isDefault)
        {
            _savedCredentials = savedCredentials;
            _isDefault = isDefault;
        }

        public CredentialAction RemoveAction { get; set; }
        public string Login
        {
            get { return _savedCredentials.Login; }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
        }

        public IAuthCredentials SavedCredentials
        {
            get { return _savedCredentials; }
        }

        public bool HasFocus
        {
            set { _hasFocus = value; }
        }

        public override string ToString()
        {
            return Login;
        }

        private bool _hasFocus;
        private ICommand _removeProfileCommand;
        private readonly IAuthCredentials _savedCredentials;
        private readonly bool _isDefault;
    }
}
