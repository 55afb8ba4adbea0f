/*
 * Wizard step that collects an FTP or SMB network location and optional credentials for a network
 * backup. Every edit is written straight into the shared SmbBackupWizardObject, so CommonObject
 * must be of that type. Next is enabled from two places: the SourceLocation setter does a cheap
 * emptiness check, and the column validator runs the full path check through CheckSourceLocation.
 * A background test command checks the location, prefixing it once if needed, then opens a
 * connection with the chosen credentials and probes the path.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using iBardWpfClient.ViewModels.Wizards.General;
using Language;
using WpfUtil.Interactiviti;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using iBardWpfClient.Infrastructure;
using ServiceClientCommon;

namespace iBardWpfClient.ViewModels.Wizards.NetworkBackupVM
{
    public class SmbBackupLocationStepVM : WizardStepVM<FilesBackupWizardObject>
    {
        private readonly IServiceFacade _serviceFacade;
        /// <summary>
        /// Fixed choices in display order: FTP first, then SMB. The constructor makes FTP the
        /// default.
        /// </summary>
        private readonly IList<RemoteProtocol> _protocols;
        private RemoteProtocol _currentProtocol;
        private string _shareName;
        private string _login;
        private string _userPassword;
        private bool _useCredentials;

        /// <summary>
        /// Backing value for CanNext. The SourceLocation setter and the column validator both write
        /// it.
        /// </summary>
        private bool _canNext;
        public override bool CanNext
        {
            get { return _canNext; }
        }

        private BackgroundCommandVM _testConnectionCommand;

        public SmbBackupLocationStepVM()
        {
            _serviceFacade = ModelContainer.Resolve<IServiceFacade>();
            _protocols = new List<RemoteProtocol>
                {
                        new RemoteProtocol("FTP", RemoteProtocol.FtpTag),
                        new RemoteProtocol("SMB", RemoteProtocol.SmbTag),
                };
            _currentProtocol = _protocols[0];
        }

        public override string Title
        {
            get { return Resource.SMB_ChooseSmbPath; }
        }

        protected override void OnFirstOpen()
        {
            base.OnFirstOpen();
            // Created on first open, so TestConnectionCommandVM is null before the step has been
            // opened.
            _testConnectionCommand = new BackgroundCommandVM(new DelegateCommand<object>(param => TestConnectionInternal()));
        }

        protected override void OnOpen()
        {
            // The line after this one writes the flag's current value into the shared object on
            // every opening.
            base.OnOpen();
            ((SmbBackupWizardObject)CommonObject).UseCredentials = UseCredentials;
        }

        public BackgroundCommandVM TestConnectionCommandVM
        {
            get
            {
                return _testConnectionCommand;
            }
        }

        public RemoteProtocol CurrentProtocol
        {
            get { return _currentProtocol; }
            set
            {
                if (value != null)
                {
                    _currentProtocol = value;
                    if (_currentProtocol.Tag == RemoteProtocol.FtpTag)
                    {
                        if ((_shareName == null) || !_shareName.StartsWith("ftp://"))
                        {
                            SourceLocation = "ftp://";
                        }
                    }
                    if (_currentProtocol.Tag == RemoteProtocol.SmbTag)
                    {
                        if ((_shareName == null) || !_shareName.StartsWith(@"\\"))
                        {
                            SourceLocation = @"\\";
                        }
                    }
                    RaisePropertyChanged(() => CurrentProtocol);
                    // The credentials hint depends on the protocol, so it is raised together with
                    // CurrentProtocol.
                    RaisePropertyChanged(() => LocalCredentialsNotSet);
                }
            }
        }

        public IList<RemoteProtocol> Protocols
        {
            get { return _protocols; }
        }

        public string SourceLocation
        {
            get { return _shareName; }
            set
            {
                // Only emptiness and bare-prefix inputs are checked here. Full path validation
                // happens in the column validator.
                _canNext = IsLocationValid(value);
                RaisePropertyChanged(() => CanNext);

                // Text that cannot be wrapped as a path is swallowed, and the shared object keeps
                // its previous SourcePath.
                try
                {
                    ((SmbBackupWizardObject)CommonObject).SourcePath = IBardLocalPath.Wrap(value);
                }
                catch (Exception)
                {
                }
                _shareName = value;
                RaisePropertyChanged(() => SourceLocation);
            }
        }

        public string Login
        {
            get { return _login; }
            set
            {
                // Each credential field is written through to the shared object on every set.
                _login = value;
                ((SmbBackupWizardObject)CommonObject).UserName = value;
                RaisePropertyChanged(() => Login);
            }
        }

        public string UserPassword
        {
            get { return _userPassword; }
            set
            {
                _userPassword = value;
                ((SmbBackupWizardObject)CommonObject).Password = value;
                RaisePropertyChanged(() => UserPassword);
            }
        }

        public bool UseCredentials
        {
            get
            {
                return _useCredentials;
            }
            set
            {
                ((SmbBackupWizardObject)CommonObject).UseCredentials = value;
                _useCredentials = value;
                RaisePropertyChanged(() => UseCredentials);
            }
        }

        public bool LocalCredentialsNotSet
        {
            get
            {
                // True only when SMB is selected.
                return _currentProtocol.Tag == RemoteProtocol.SmbTag;
            }
        }

        public string CheckSourceLocation(bool correctQuickly)
        {
            try
            {
                IBardLocalPath path = null;
                try
                {
                    // If wrapping fails, path stays null and the type checks below report an
                    // invalid path.
                    if (SourceLocation != null)
                    {
                        path = IBardLocalPath.Wrap(SourceLocation);
                    }
                }
                catch (Exception)
                {
                }

                if ((_currentProtocol.Tag == RemoteProtocol.FtpTag) && !(path is FtpLocalPath))
                {
                    // The prefix is added once only, and the corrected location is checked again.
                    if (correctQuickly && (SourceLocation == null || !SourceLocation.StartsWith("ftp://")))
                    {
                        var path2 = "ftp://" + SourceLocation;
                        SourceLocation = path2;
                        return CheckSourceLocation(false);
                    }
                    return Resource.FTP_InvalidPath;
                }
                if (_currentProtocol.Tag == RemoteProtocol.SmbTag)
                {
                    // SMB also needs a file name part, so a location that has no name after the
                    // prefix is rejected.
                    if (!(path is SmbLocalPath) || (path.GetFileName() == null))
                    {
                        if (correctQuickly && (SourceLocation == null || !SourceLocation.StartsWith(@"\\")))
                        {
                            var path3 = @"\\" + SourceLocation;
                            SourceLocation = path3;
                            return CheckSourceLocation(false);
                        }
                        return Resource.SMB_InvalidPath;
                    }
                }
            }
            catch (Exception)
            {
                // Any other failure is reported as the invalid-path message of the current
                // protocol.
                if (_currentProtocol.Tag == RemoteProtocol.FtpTag)
                {
                    return Resource.FTP_InvalidPath;
                }
                return Resource.SMB_InvalidPath;
            }

            return null;
        }

        private void TestConnectionInternal()
        {
            // Passing true may rewrite SourceLocation, which is why _shareName is wrapped after
            // this call.
            string isLocationError = CheckSourceLocation(true);
            if (isLocationError != null)
            {
                MessageBoxHelper.ShowError(isLocationError);
                return;
            }

            var pathToBackup = IBardLocalPath.Wrap(_shareName);

            try
            {
                // Without credentials, empty strings are sent instead of null.
                var credentials = UseCredentials
                                      ? new OrdinaryCredentials(Login, UserPassword)
                                      : new OrdinaryCredentials(string.Empty, string.Empty);

                // The connection is disposed when the probe ends, including when it throws.
                using (var connection = _serviceFacade.UserQueriesFacade.CreateConnection(pathToBackup, credentials))
                {
                    // A NotSet status means the path was not found, so the probe stops before
                    // listing files.
                    if (connection.GetStatus(pathToBackup) == IBardCoreStructure.FunctionalSubsystems.WorkingCopies.LocalElementStatus.NotSet)
                    {
                        MessageBoxHelper.ShowError(string.Format(Resource.SMB_NotFoundPath, pathToBackup));
                        return;
                    }
                    
                    connection.GetFiles(pathToBackup); //check only connection
                    // The read results are not used. Any failure surfaces as an exception that the
                    // catch below reports.
                    connection.GetLastWriteTime(pathToBackup);
                }
                MessageBoxHelper.ShowInfo(Resource.SMB_ConnectionOK);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowError(string.Format(Resource.SMB_ConnectionTestFailed, ex.Message));
            }
        }

        private bool IsLocationValid(string path)
        {
            return !(string.IsNullOrEmpty(path) || path==@"\\" || path == "ftp://");
        }

        public bool ErrorVisibility
        {
            // Returns true regardless of any state.
            get { return true; }
        }

        /// <summary>
        /// Per-property validation for the view. Only SourceLocation is checked, without
        /// auto-correction.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                if (columnName == "SourceLocation")
                {
                    string isLocationError = CheckSourceLocation(false);
                    if (!IsLocationValid(SourceLocation))
                    {
                        // Empty or bare-prefix input gets no message and leaves the error
                        // collection unchanged. The setter has already disabled Next for it.
                        return null;
                    }

                    // The error is added and CanNext changed only on a transition, or when the
                    // setter enabled Next for a location still in error, so repeated binding
                    // queries do not raise change events over and over.
                    if ((isLocationError != null) && (_canNext || !ErrorCollection.ContainsError("SourceLocation")))
                    {
                        // The error is stored with an empty text and the message is returned
                        // below, so the collection only marks the field as invalid.
                        ErrorCollection.AddError("SourceLocation", "");
                        _canNext = false;
                        RaisePropertyChanged(() => CanNext);
                    }

                    else if ((isLocationError == null) && ErrorCollection.ContainsError("SourceLocation"))
                    {
                        ErrorCollection.RemoveError("SourceLocation");
                        // Next is enabled again only when a recorded error clears.
                        _canNext = true;
                        RaisePropertyChanged(() => CanNext);
                    }
                    return isLocationError;
                }

                return null;
            }
        }
    }

    /// <summary>
    /// Pairs a display name with a tag. Code compares the tag to FtpTag or SmbTag to choose the
    /// protocol.
    /// </summary>
    public class RemoteProtocol
    {
        public const string FtpTag = "ftp";
        public const string SmbTag = "smb";
        public string FriendlyName { get; private set; }
        public string Tag { get; private set; }

        public RemoteProtocol(string friendlyName, string tag)
        {
            this.FriendlyName = friendlyName;
            this.Tag = tag;
        }
    }
}
