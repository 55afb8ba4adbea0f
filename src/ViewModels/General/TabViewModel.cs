/*
 * Lets a derived tab view model close the main window view model; Unity must call Inject first, or
 * the close call finds the field null.
 */
using iBardWpfClient.ViewModels.Windows;
using Unity;

namespace iBardWpfClient.ViewModels.General
{
	public class TabViewModel : BaseViewModel
	{
		private MainWindowVM _mainWindowVm;

		protected void CloseMainWindowVM()
		{
			_mainWindowVm.Close();
		}

		[InjectionMethod]
		public void Inject(MainWindowVM mainWindowVm)
		{
			_mainWindowVm = mainWindowVm;
		}
	}
}
