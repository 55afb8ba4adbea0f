/*
 * Models one user in a sharing list with read and write flags kept consistent, so write implies
 * read. Built from a user, it holds login and city with read on and no permission list. Built from
 * sharing privileges, it copies the flags and takes a share action, and it offers a read and a
 * write permission with the matching one preselected. Changing either flag raises PrivilegesChange
 * once, and changing the selected permission marks the entry for a change action.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.General;
using Utils;
using WpfUtil;
using System.Windows;
using System.Windows.Controls;

namespace iBardWpfClient.ViewModels.Items
{
    class ShareUserEntryVM : BaseViewModel
    {
        bool _allowRead = true;
        bool _allowWrite;
        readonly string _login;
        readonly string _city;
        Permission _selectedPermission;
        List<Permission> _permissions;

        public ShareUserEntryVM(IUser user)
        {
            _login = user.Login;
            _city = user.City;
        } 

        public ShareUserEntryVM(ISharingPrivileges user, ShareAction shareAction)
        {
            _login = user.UserLogin;
            _allowRead = user.ReadPrivilege;
            _allowWrite = user.WritePrivilege;
            ShareAction = shareAction;
            
            _permissions = new List<Permission>
                                  {
                                      new Permission(Language.Resource.PermissionsCheckRead, false),
                                      new Permission(Language.Resource.PermissionsCheckWrite, true)
                                  };
            // The field is set directly so the initial selection does not mark the action as
            // Change; index 1 is the write entry.
            _selectedPermission = _allowWrite ? Permissions[1] : Permissions[0];
        }

        public ShareAction ShareAction { get; set; }

        public List<Permission> Permissions
        {
            get { return _permissions; }
            set { _permissions = value;}
        }

        public Permission SelectedPermission
        {
            get { return _selectedPermission; }
            // ShareAction becomes Change only when Set reports a new value, so reselecting the
            // same permission leaves it alone.
            set { if (Set(() => SelectedPermission, ref _selectedPermission, value))
                                     ShareAction = iBardWpfClient.ViewModels.Items.ShareAction.Change; }
        }

        public event EventHandler PrivilegesChange;

        public object Avatar { get { return System.Windows.Application.Current.FindResource("AvatarSmall"); } }

        public string City { get { return _city; } }

        public string Login { get { return _login; } }

        public bool AllowRead 
        {
            get { return _allowRead; }
            set { if (Set(() => AllowRead, ref _allowRead, value))
                                     {
                                         // Taking read away takes write too, so write is never held without read.
                                         if (!_allowRead)
                                             Set(() => AllowWrite, ref _allowWrite, false);
                                         OnPrivilegesChanged();
                                     }
            }
        }

        public bool AllowWrite
        {
            get { return _allowWrite; }
            set
            {
                if (Set(() => AllowWrite, ref _allowWrite, value))
                {
                    if (_allowWrite)
                    {
                        // Granting write grants read too; the field is set directly, so the
                        // AllowRead setter and its own event do not run and the event fires once.
                        Set(() => AllowRead, ref _allowRead, value);
                    }
                    OnPrivilegesChanged();
                }
            }
        }

        /// <summary>
        /// The event carries null arguments and fires only after a flag actually changed.
        /// </summary>
        void OnPrivilegesChanged()
        {
            if (PrivilegesChange != null)
            {
                PrivilegesChange(this, null);
            }
        }

    }
}
