// Stand-in for the maker's WpfUtil.Collections: the view-model list base, a fill helper and enum-to-text mappings.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using WpfUtil.Collections.Items;

namespace WpfUtil.Collections
{
    /// <summary>
    /// Observable list of view models. After every change each item that implements IHasItemIndex
    /// gets its position in the list as ItemIndex.
    /// </summary>
    public class ModelObservableCollection<T> : ObservableCollection<T>
    {
        public ModelObservableCollection()
        {
        }

        public ModelObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
            UpdateItemIndexes();
        }

        public void AddInternal(T item)
        {
            Add(item);
        }

        public void RemoveInternal(T item)
        {
            Remove(item);
        }

        public void ClearItemsInternal()
        {
            Clear();
        }

        /// <summary>
        /// Replaces the content with one converted item per model.
        /// </summary>
        public void Populate<TModel>(IEnumerable<TModel> models, Func<TModel, T> convert)
        {
            Clear();
            foreach (TModel model in models)
                Add(convert(model));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            UpdateItemIndexes();
            base.OnCollectionChanged(e);
        }

        private void UpdateItemIndexes()
        {
            for (int i = 0; i < Count; i++)
            {
                var indexed = this[i] as IHasItemIndex;
                if (indexed != null)
                    indexed.ItemIndex = i;
            }
        }
    }

    public static class CollectionHelper
    {
        /// <summary>
        /// Adds one converted item per source item to the target.
        /// </summary>
        public static void AddToObservableCollection<TSource, TTarget>(IEnumerable<TSource> source,
            ObservableCollection<TTarget> target, Func<TSource, TTarget> convert)
        {
            foreach (TSource item in source)
                target.Add(convert(item));
        }
    }

    /// <summary>
    /// One enum value and the text (for example an image path) that stands for it.
    /// </summary>
    public class EnumToTextMapping<T>
    {
        public EnumToTextMapping()
        {
        }

        public EnumToTextMapping(T key, string text)
        {
            Key = key;
            Text = text;
        }

        public T Key { get; set; }

        public string Text { get; set; }
    }

    public class EnumToTextMappings<T> : List<EnumToTextMapping<T>>
    {
    }
}
