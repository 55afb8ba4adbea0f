/*
 * Dialog view model listing computers for a remote logout. SetComputers fills the list. Each
 * item's OK operation closes the dialog and logs in again through the login window view model,
 * using that item's identifier.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.General;
using WpfUtil.Collections;
using iBardWpfClient.Views.Helpers;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Windows;

namespace iBardWpfClient.ViewModels.Dialogs
{
	public class RemoteLogoutVM : WindowViewModel
	{
		ICommand _closeCommand;

		ModelObservableCollection<ComputerDataVM> _computers;
		public ModelObservableCollection<ComputerDataVM> Computers { get { return _computers; } }

		public ComputerDataVM SelectedComputer { get; set; }

		public void SetComputers(IEnumerable<KeyValuePair<string, string>> CIDToComputerName)
		{
			if (_computers == null)
			{
				_computers = new ModelObservableCollection<ComputerDataVM>();
			}
			// The rebuild runs through DispatcherExt.Invoke. The collection object is created only
			// once, so later calls clear and refill the same instance that bindings hold.
			DispatcherExt.Invoke(new Action(() =>
			{
				_computers.Clear();

				foreach (var computer in CIDToComputerName)
				{
					// The key is used as the display name when the value is null or empty; a pair
					// ("A1", "") shows as "A1".
					var item = new ComputerDataVM(string.IsNullOrEmpty(computer.Value) ? computer.Key : computer.Value, computer.Key)
					{
						OKOperation = Logout
					};
					_computers.Add(item);
				}
			}));
		}

		public ICommand CloseCommand { get { return LazyInit(ref _closeCommand, () => new RelayCommand(Close)); } }

		void Logout(ComputerDataVM dataVM)
		{
			Close();

			if (dataVM != null)
			{
				VMContainer.Resolve<LoginWindowVM>().LogIn(dataVM.SID);
			}
		}
	}
}
