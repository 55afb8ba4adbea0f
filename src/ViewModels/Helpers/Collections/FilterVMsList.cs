/*
 * An observable collection of FilterVM items that FiltersVM fills with Populate and changes with
 * AddInternal and RemoveInternal.
 */
using iBardWpfClient.ViewModels.Items;
using WpfUtil.Collections;
namespace iBardWpfClient.ViewModels.Helpers.Collections
{
    public class FilterVMsList : ModelObservableCollection<FilterVM>
    {
        #region Constructors

        public FilterVMsList()
            : base()
        {
        }
        #endregion Constructors
    }
}
