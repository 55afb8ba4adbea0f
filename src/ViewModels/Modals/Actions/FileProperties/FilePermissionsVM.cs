using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using Unity;

namespace iBardWpfClient.ViewModels.Modals.Actions.FileProperties
{
    /// <summary>
    /// Dialog for the owner of one remote element and the account groups that may read or change
    /// it. Nothing is sent to the service until SaveCommand runs.
    /// </summary>
    [MultipleVM]
    public class FilePermissionsVM : WindowViewModel
    {
        private FileDetailsService _fileDetailsService;
        private IFileSystemHandle _handle;
        private IFilePermissions _permissions;
        private string _fileName;
        private string _owner;
        private List<string> _owners;
        private List<GroupPrivilegesVM> _groups;
        private RelayCommand _saveCommand;

        [InjectionMethod]
        public void Inject(FileDetailsService fileDetailsService)
        {
            _fileDetailsService = fileDetailsService;
        }

        /// <summary>
        /// Shows the dialog for the element of the handle and returns when it is closed; the
        /// handle must stay open until then.
        /// </summary>
        public void OpenDialog(IFileSystemHandle handle)
        {
            _handle = handle;
            _permissions = null;
            FileName = handle.GetElement().Name;
            OpenDialog();
        }

        public string FileName
        {
            get { return _fileName; }
            set { Set(() => FileName, ref _fileName, value); }
        }

        /// <summary>
        /// The account's sub-users, any of whom may own the element.
        /// </summary>
        public List<string> Owners
        {
            get { return _owners; }
            set { Set(() => Owners, ref _owners, value); }
        }

        public string Owner
        {
            get { return _owner; }
            set { Set(() => Owner, ref _owner, value); }
        }

        public List<GroupPrivilegesVM> Groups
        {
            get { return _groups; }
            set { Set(() => Groups, ref _groups, value); }
        }

        /// <summary>
        /// Stores the groups' privileges and, when it was changed, the owner, then closes. On an
        /// error the dialog stays open.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return LazyInit(ref _saveCommand, () => new RelayCommand(() =>
                {
                    try
                    {
                        _permissions.ReadGroups = Groups.Where(group => group.CanRead).Select(group => group.Name).ToList();
                        _permissions.WriteGroups = Groups.Where(group => group.CanWrite).Select(group => group.Name).ToList();
                        _fileDetailsService.SetFilePrivileges(_handle, _permissions);
                        if (Owner != null && Owner != _permissions.Owner)
                        {
                            _fileDetailsService.ChangeFileOwner(_handle, Owner);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBoxHelper.ShowAndLogError(e);
                        return;
                    }
                    Close();
                }, () => _permissions != null));
            }
        }

        /// <summary>
        /// The account's groups and sub-users are refreshed from the server before the element's
        /// permissions are read.
        /// </summary>
        protected override void OnOpen()
        {
            PerformBackgroundBusyOperation(() =>
            {
                _fileDetailsService.RefreshAccountGroups();
                _fileDetailsService.RefreshAccountSubusers();
                IFilePermissions permissions = _fileDetailsService.GetFilePermissions(_handle);

                var owners = _fileDetailsService.GetAccountSubusers().ToList();
                if (permissions.Owner != null && !owners.Contains(permissions.Owner))
                {
                    owners.Insert(0, permissions.Owner);
                }
                Owners = owners;
                Owner = permissions.Owner;
                Groups = _fileDetailsService.GetAccountGroups()
                    .Select(group => new GroupPrivilegesVM(group, permissions.ReadGroups.Contains(group), permissions.WriteGroups.Contains(group)))
                    .ToList();
                _permissions = permissions;
            },
            () => ((RelayCommand)SaveCommand).RaiseCanExecuteChanged());
        }
    }

    /// <summary>
    /// What one account group may do with the element; write includes read.
    /// </summary>
    public class GroupPrivilegesVM : BaseViewModel
    {
        private bool _canRead;
        private bool _canWrite;

        public GroupPrivilegesVM(string name, bool canRead, bool canWrite)
        {
            Name = name;
            _canRead = canRead || canWrite;
            _canWrite = canWrite;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Taking read away takes write away too.
        /// </summary>
        public bool CanRead
        {
            get { return _canRead; }
            set
            {
                if (Set(() => CanRead, ref _canRead, value) && !value)
                    CanWrite = false;
            }
        }

        /// <summary>
        /// Granting write grants read too.
        /// </summary>
        public bool CanWrite
        {
            get { return _canWrite; }
            set
            {
                if (Set(() => CanWrite, ref _canWrite, value) && value)
                    CanRead = true;
            }
        }
    }
}
