using System.Collections.Generic;
using System.Linq;

namespace iBardWpfClient.Common.Commands
{
    /// <summary>
    /// The selection that the commands act on: the opened folder, the clicked item and every
    /// selected item. Without a selection ClickedItemDesc and AllItemsDesc are null and Count is 0.
    /// </summary>
    public class RemoteFileGroupDescriptor
    {
        public RemoteFileGroupDescriptor(RemoteFileDescriptor parentFolderDesc, IList<RemoteFileDescriptor> siblings, RemoteFileDescriptor clickedItemDesc)
        {
            ParentFolderDesc = parentFolderDesc;
            ClickedItemDesc = clickedItemDesc;
            Count = siblings == null ? 0 : siblings.Count;
            AllItemsDesc = Count == 0 ? null : new ItemsDescriptor(siblings);
        }

        /// <summary>
        /// The folder whose content is shown.
        /// </summary>
        public RemoteFileDescriptor ParentFolderDesc { get; private set; }

        public RemoteFileDescriptor ClickedItemDesc { get; private set; }

        public ItemsDescriptor AllItemsDesc { get; private set; }

        /// <summary>
        /// The number of selected items.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// Flags that hold for all selected items: true or false when every item agrees, null when
        /// they differ or when an item has no descriptor yet.
        /// </summary>
        public class ItemsDescriptor
        {
            public ItemsDescriptor(IList<RemoteFileDescriptor> items)
            {
                IsUserRoot = Common(items, item => item.IsUserRoot);
                IsSpecial = Common(items, item => item.IsSpecialFolder);
                IsVersioned = Common(items, item => item.IsVersioned);
                IsSynchronized = Common(items, item => item.IsSynchronized);
                CanBeDownloaded = Common(items, item => item.CanBeDownloaded);
            }

            public bool? IsUserRoot { get; private set; }

            public bool? IsSpecial { get; private set; }

            public bool? IsVersioned { get; private set; }

            public bool? IsSynchronized { get; private set; }

            public bool? CanBeDownloaded { get; private set; }

            private static bool? Common(IList<RemoteFileDescriptor> items, System.Func<RemoteFileDescriptor, bool> flag)
            {
                if (items.Any(item => item == null))
                    return null;
                bool first = flag(items[0]);
                return items.All(item => flag(item) == first) ? first : (bool?)null;
            }
        }
    }
}
