// Stand-in for the maker's WpfUtil.Collections.Items: the item-position contract of list items.
namespace WpfUtil.Collections.Items
{
    /// <summary>
    /// A list item that knows its position in the list; ModelObservableCollection keeps it current.
    /// </summary>
    public interface IHasItemIndex
    {
        int ItemIndex { get; set; }
    }
}
