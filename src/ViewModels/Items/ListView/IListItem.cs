using System;

namespace iBardWpfClient.ViewModels.Items.ListView
{
    /// <summary>
    /// A row of the task list that can be selected and expanded.
    /// </summary>
    public interface IListItem
    {
        event EventHandler<EventArgs> Expanded;

        event EventHandler<EventArgs> SelectionChanged;

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }
    }
}
