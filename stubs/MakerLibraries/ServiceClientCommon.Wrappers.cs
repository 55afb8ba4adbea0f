// Stand-in for the maker's ServiceClientCommon.Wrappers: a list whose changes are also stored elsewhere.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using IBardCoreStructure.DataElements;

namespace ServiceClientCommon.Wrappers
{
    /// <summary>
    /// Wraps a list (sharing it) and hands each addition, removal and replacement to the subclass
    /// to store before the list changes.
    /// </summary>
    public abstract class CollectionWithPersistence<T> : Collection<T> where T : IProfiledItem
    {
        protected CollectionWithPersistence(IList<T> collection)
            : base(collection)
        {
        }

        protected abstract void PersistenceOnAdd(T item);
        protected abstract void PersistenceOnRemove(T item);
        protected abstract void PersistenceOnSet(int index, T item);

        /// <summary>Adds and stores the item; returns it (as the store has updated it).</summary>
        public T Add_(T item)
        {
            Add(item);
            return item;
        }

        /// <summary>Stores the changes of an item of the list: the edited copy replaces the item of its profile.</summary>
        public void SaveChanges(T item)
        {
            for (int index = 0; index < Count; index++)
            {
                if (this[index].ProfileId == item.ProfileId)
                {
                    this[index] = item;
                    return;
                }
            }
            throw new KeyNotFoundException("The item is not in the collection.");
        }

        protected override void InsertItem(int index, T item)
        {
            PersistenceOnAdd(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            PersistenceOnRemove(this[index]);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            PersistenceOnSet(index, item);
            base.SetItem(index, item);
        }
    }
}
