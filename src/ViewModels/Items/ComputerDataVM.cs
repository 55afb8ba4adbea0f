/*
 * Item view model for one computer, holding its display name, identifier and selection state with
 * change notification. Its logout command calls the OKOperation callback set by the owning dialog
 * and passes itself. With no callback set, the command does nothing.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Items
{
	public class ComputerDataVM : BaseViewModel
	{
		/// <summary>
		/// Created on the first read of LogoutCommand and reused afterwards.
		/// </summary>
		RelayCommand _logoutCommand;
		string _name, _sid;
		bool _isSelected;

		public ComputerDataVM(string name, string sid)
		{
			Name = name;
			SID = sid;
		}

		public string Name { get { return _name; } set { Set(() => Name, ref _name, value); } }
		public string SID { get { return _sid; } set { Set(() => SID, ref _sid, value); } }
		public bool IsSelected { get { return _isSelected; } set { Set(() => IsSelected, ref _isSelected, value); } }

		public ComputerDataOperation OKOperation { get; set; }

		public ICommand LogoutCommand
		{
			get
			{
				return LazyInit(ref _logoutCommand, () => new RelayCommand(() =>
				{
					if(OKOperation != null)
					{
						OKOperation(this);
					}
				}));
			}
		}

		public delegate void ComputerDataOperation(ComputerDataVM vm);
	}
}
