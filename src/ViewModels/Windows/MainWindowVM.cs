/*
 * Main window view model that tracks the menu categories, the active workspace and which of the
 * two fixed tabs (data and help) is selected. Unity calls Inject to supply the login service, the
 * device-change service and the shortcuts panel. On first open, CreateCommands gathers the usable
 * categories and subitems into one list. Each open then enables or disables those items by login
 * state and shows the new-version prompt. SwitchToTab routes a view model type either to a single
 * workspace with all categories collapsed, or to a workspace whose matching menu subitem gets
 * selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Items.Menu;
using iBardWpfClient.ViewModels.Lifecycle;
using iBardWpfClient.ViewModels.Lifecycle.Transfers;
using iBardWpfClient.ViewModels.Workspaces;
using iBardWpfClient.ViewModels.Workspaces.Data;
using iBardWpfClient.Views.Helpers;

namespace iBardWpfClient.ViewModels.Windows
{
	public class MainWindowVM : WindowViewModel, IDeviceChangeReciver
	{
		/// <summary>
		/// Filled by CreateCommands in OnFirstOpen and walked by DisableCategoriesIfNotLogged;
		/// until then it is empty, so an enablement pass changes no item and only raises
		/// IsLoggedIn.
		/// </summary>
		private readonly List<MenuItemBase> _allMenuItemBases = new List<MenuItemBase>();
		private readonly WorkspacesVM _workspaces = new WorkspacesVM();
		/// <summary>
		/// Every switch path writes both this flag and _helpTabSelected, so at most one of the two
		/// is true at a time.
		/// </summary>
		private bool _dataInIBardSelected;

		private bool _helpTabSelected;
		private ICommand _openDataInIBardCommand;
		private ICommand _openHelpTabCommand;
		private Categories _categoriesList;

		private IDeviceChangeReciverService _deviceChangeReciverService;
		private UserProfileVM _userProfileVM;
		private StatusVM _statusVM;
		private LoginService _loginService;
		private TopShortcutsPanelVM _topShortcutsPanelVM;

		public MainWindowVM()
		{
			RebindOnOpen = false;
		}

		/// <summary>
		/// Runs through Unity method injection; IsLoggedIn and DeviceChanged dereference the
		/// services stored here, so they need this call first.
		/// </summary>
		[Unity.InjectionMethod]
		public void Inject(LoginService loginService, IDeviceChangeReciverService deviceChangeReciverService, TopShortcutsPanelVM topShortcutsPanelVM)
		{
			_loginService = loginService;
			_deviceChangeReciverService = deviceChangeReciverService;
			TopShortcutsPanelVM = topShortcutsPanelVM;
		}

		public ICommand OpenDataInIBardCommand
		{
			get
			{
				return this.LazyInit(ref _openDataInIBardCommand, () => new RelayCommand(() => SwitchToTab(typeof (DataInIBardVM))));
			}
		}

		public ICommand OpenHelpTabCommand
		{
			get { return this.LazyInit(ref _openHelpTabCommand, () => new RelayCommand(() => SwitchToTab(typeof (HelpVM)))); }
		}

		/// <summary>
		/// Hides the base member with an internal property that forwards to it, so code in this
		/// assembly can read and set the base flag.
		/// </summary>
		internal new bool CancelOpen
		{
			get { return base.CancelOpen; }
			set { base.CancelOpen = value; }
		}

		public UserProfileVM UserProfileVM
		{
			get { return _userProfileVM; }
			set { Set(() => UserProfileVM, ref _userProfileVM, value); }
		}

		public StatusVM StatusVM
		{
			get { return _statusVM; }
			set { Set(() => StatusVM, ref _statusVM, value); }
		}

		public TopShortcutsPanelVM TopShortcutsPanelVM
		{
			get { return _topShortcutsPanelVM; }
			set { Set(() => TopShortcutsPanelVM, ref _topShortcutsPanelVM, value); }
		}

		public WorkspacesVM Workspaces
		{
			get { return _workspaces; }
		}

		public bool IsLoggedIn
		{
			// Read live from the login service on each get; nothing stores it, so
			// DisableCategoriesIfNotLogged raises the change notification by hand.
			get { return _loginService.LoginState == LoginState.Logged; }
		}

		public Categories CategoriesList
		{
			// Resolved from ViewContainer on first read and cached, so later reads return the same
			// collection.
			get { return _categoriesList ?? (_categoriesList = ViewContainer.Resolve<Categories>()); }
			private set { _categoriesList = value; }
		}

		public bool DataInIBardSelected
		{
			get { return _dataInIBardSelected; }
			set { Set(() => DataInIBardSelected, ref _dataInIBardSelected, value); }
		}

		public bool HelpTabSelected
		{
			get { return _helpTabSelected; }
			set { Set(() => HelpTabSelected, ref _helpTabSelected, value); }
		}

		protected override void OnFirstOpen()
		{
			// Builds the item list that later enablement passes work on.
			CreateCommands(CategoriesList);
		}

		protected override void OnOpen()
		{
			// Enablement is refreshed before the prompt, which may set CancelOpen and exit the
			// application.
			ChangeStateOfCategories();
			PromptInstallOfNewVersion();
		}

		protected override void OnClose()
		{
			base.OnClose();

			ClearSelectedItems();

			// Both are assigned only when SwitchToDefaultTab's worker completes; closed before
			// that point, there is none to close yet.
			if (_statusVM != null)
				_statusVM.Close();
			if (_userProfileVM != null)
				_userProfileVM.Close();
		}

		public void SwitchToDefaultTab()
		{
			// The worker below resolves both view models and opens them, then publishes them
			// together in the completed handler. Until it completes, StatusVM and UserProfileVM
			// keep their old values; the first time, those are null.
			ChangeStateOfCategories();

			StatusVM statusVM = null;
			UserProfileVM userProfileVM = null;

            var backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += (sender, args) =>
            {
                // The data tab switch runs here on the worker thread, not on the caller's thread.
                SwitchToTab(typeof(DataInIBardVM));
                statusVM = VMContainer.Resolve<StatusVM>();
                userProfileVM = VMContainer.Resolve<UserProfileVM>();

                userProfileVM.Open();
				statusVM.Open();
			};

            backgroundWorker.RunWorkerCompleted += (sender, args) =>
            {
				// A failed resolve or open is shown and the view models held so far are kept.
				if (args.Error != null)
				{
					MessageBoxHelper.ShowAndLogError(args.Error);
					return;
				}
				// BackgroundWorker raises RunWorkerCompleted on the thread that started it when
				// that thread has a synchronization context, such as the WPF dispatcher, so
				// bindings see the assignments there.
				StatusVM = statusVM;
				UserProfileVM = userProfileVM;
			};

            backgroundWorker.RunWorkerAsync();
		}

		public void SwitchWorkspace(BaseViewModel viewModel)
		{
			DataInIBardSelected = false;
			HelpTabSelected = false;

			// Both fixed-tab flags are cleared first because any workspace set through here is
			// neither fixed tab.
			_workspaces.SwitchWorkspace(viewModel);
		}

		public void SwitchToTab(Type type)
		{
			// For example, typeof(HelpVM) builds a HelpVM, collapses every category, sets
			// HelpTabSelected and clears DataInIBardSelected.
			if (type == typeof(DataInIBardVM))
			{
				SwitchToSingledWorkspace(BaseViewModel.InstantiateAndBuildVMByType(type));
				DataInIBardSelected = true;
				HelpTabSelected = false;
            }
			else if (type == typeof(HelpVM))
			{
				SwitchToSingledWorkspace(BaseViewModel.InstantiateAndBuildVMByType(type));
				HelpTabSelected = true;
				DataInIBardSelected = false;
			}
			else if (type == typeof(UserProfileVM))
			{
				// Uses the instance already held in UserProfileVM rather than building a new one;
				// that is null until SwitchToDefaultTab's worker has completed.
				SwitchToSingledWorkspace(UserProfileVM);
				HelpTabSelected = false;
				DataInIBardSelected = false;
			}
			else
			{
				// Every other type is built and sent to the private overload, which also selects
				// its menu entry.
				SwitchToTab(BaseViewModel.InstantiateAndBuildVMByType(type));
			}
		}

		public void DeviceChanged()
		{
			_deviceChangeReciverService.DeviceChanged();
		}

		private void ClearSelectedItems()
		{
			// Only data workspaces carry selections; any other workspace, or none, makes the cast
			// null and nothing is cleared.
			var dataInIBard = Workspaces.ActiveWorkspace as DataInIBardBaseVM;
			if (dataInIBard != null)
			{
				dataInIBard.ClearSelectedItems();
			}
		}

		private void PromptInstallOfNewVersion()
		{
			var newVersionVM = VMContainer.Resolve<NewVersionVM>();
			newVersionVM.OpenDialog();

			// A cancelled or declined dialog leaves DialogResult null or false, and the open
			// continues.
			if (newVersionVM.DialogResult != null && newVersionVM.DialogResult.Value)
			{
				CancelOpen = true;
				DispatcherExt.Invoke(() => VMContainer.Resolve<AppVM>().Exit());
			}
		}

		private void SwitchToTab(BaseViewModel activeWorkspace)
		{
			SwitchWorkspace(activeWorkspace);

			// Subitems are matched by full type name, and the loops do not stop at the first
			// match, so a view model listed in several categories gets selected in each of them.
			string viewModelName = activeWorkspace.GetType().FullName;

			foreach (CategoryVM category in CategoriesList)
			{
				var menuItems = category.MenuItems;

				foreach (MenuSubitemVM subitem in menuItems)
				{
					if (subitem.ViewModelName != null && subitem.ViewModelName.Equals(viewModelName))
					{
						category.SetSelectedItemAndExpand(subitem);

						DataInIBardSelected = false;
						HelpTabSelected = false;

						// MvvmLight's Set raises only on an actual change, so this forces a
						// notification even when the flag was already false.
						RaisePropertyChanged(() => DataInIBardSelected);
					}
				}
			}
		}

		/// <summary>
		/// Unlike SwitchWorkspace, this does not touch the tab flags; the callers in SwitchToTab
		/// set them right after.
		/// </summary>
		private void SwitchToSingledWorkspace(BaseViewModel viewModel)
		{
			foreach (var categoryVM in CategoriesList)
			{
				categoryVM.Collapse();
			}

			_workspaces.SwitchWorkspace(viewModel);
		}

		private void ChangeStateOfCategories()
		{
			DisableCategoriesIfNotLogged();
		}

		private void DisableCategoriesIfNotLogged()
		{
			foreach (var menuItemBase in _allMenuItemBases)
			{
				// Logged out, only items marked available in the unlogged state stay enabled;
				// logged in, every collected item is enabled.
				menuItemBase.IsEnabled = IsLoggedIn || menuItemBase.IsAvailableInUnloggedState;
			}

			RaisePropertyChanged(() => IsLoggedIn);
		}

		private void CreateCommands(Categories categoriesList)
		{
			foreach (var category in categoriesList)
			{
				_allMenuItemBases.Add(category);
				// Workspace items need a ViewModelName and the other items need a
				// PreOpenModelName; subitems with neither are skipped, so they get no executive
				// command and their enabled state is never changed. Categories are always added.
				foreach (MenuSubitemVM menuSubitem in category.MenuItems
					.Where(item => (item.OpenWorkspace && !string.IsNullOrEmpty(item.ViewModelName)) ||
					               !item.OpenWorkspace && !string.IsNullOrEmpty(item.PreOpenModelName)))
				{
					_allMenuItemBases.Add(menuSubitem);
					menuSubitem.SetExecutiveCommand(this);
				}
			}
		}
	}
}
