/*
 * View model for a named group. The name is set only through the constructor and is also what
 * ToString returns.
 */
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Items
{
	public class GroupVM : BaseViewModel
	{
		private string _name;

		public string Name
		{
			get { return _name; }
			private set { Set(() => Name, ref _name, value); }
		}

		public GroupVM(string name)
		{
			Name = name;
		}

		public override string ToString()
		{
			return _name;
		}
	}
}
