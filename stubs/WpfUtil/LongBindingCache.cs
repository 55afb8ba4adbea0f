// Stand-in for the maker's WpfUtil.LongBindingCache: per-object cache of values that load in the background.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using WpfUtil.Helpers;

namespace WpfUtil.LongBindingCache
{
    /// <summary>
    /// Values of one owner (a view model) that take long to load. Value starts a load on a pool
    /// thread and returns null until it is done. When a load ends, on the GUI thread: the owner is
    /// told that the property changed (if asked at registration), the registered callback runs, and
    /// AllDataLoaded is raised once no load is pending. Reset forgets the loaded values.
    /// </summary>
    public class LongBindingSet
    {
        private class Entry
        {
            public string Name;
            public Func<object> Loader;
            public Action Loaded;
            public bool IsItemNotifyEnabled;
            public bool IsLoaded;
            public bool IsLoading;
            public object Value;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();
        private readonly Action<string> _raisePropertyChanged;
        private int _pendingLoads;

        /// <param name="raisePropertyChanged">Raises the owner's PropertyChanged for a property name.</param>
        public LongBindingSet(Action<string> raisePropertyChanged)
        {
            _raisePropertyChanged = raisePropertyChanged;
        }

        public event EventHandler AllDataLoaded;

        public void RegisterPropertyToLoad(string propertyName, Func<object> loader, bool isItemNotifyEnabled = false)
        {
            RegisterPropertyToLoad(propertyName, loader, null, isItemNotifyEnabled);
        }

        public void RegisterPropertyToLoad(string propertyName, Func<object> loader, Action loaded, bool isItemNotifyEnabled = false)
        {
            lock (_lock)
            {
                _entries[propertyName] = new Entry
                {
                    Name = propertyName,
                    Loader = loader,
                    Loaded = loaded,
                    IsItemNotifyEnabled = isItemNotifyEnabled
                };
            }
        }

        /// <summary>
        /// The loaded value, or null while it is not loaded; with load set, starts the load if none
        /// is done or under way.
        /// </summary>
        public object Value(string propertyName, bool load)
        {
            Entry entry;
            lock (_lock)
            {
                entry = _entries[propertyName];
                if (entry.IsLoaded || entry.IsLoading || !load)
                    return entry.Value;
                entry.IsLoading = true;
                _pendingLoads++;
            }
            ThreadPool.QueueUserWorkItem(state => Load(entry));
            return null;
        }

        public void Reset()
        {
            lock (_lock)
            {
                foreach (Entry entry in _entries.Values)
                {
                    entry.IsLoaded = false;
                    entry.Value = null;
                }
            }
        }

        private void Load(Entry entry)
        {
            bool loaded = false;
            object value = null;
            try
            {
                value = entry.Loader();
                loaded = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Loading " + entry.Name + " failed: " + ex);
            }

            bool allLoaded;
            lock (_lock)
            {
                entry.IsLoading = false;
                entry.IsLoaded = loaded;
                entry.Value = value;
                allLoaded = --_pendingLoads == 0;
            }

            GUICommons.Invoke(() =>
            {
                if (loaded && entry.IsItemNotifyEnabled && _raisePropertyChanged != null)
                    _raisePropertyChanged(entry.Name);
                if (loaded && entry.Loaded != null)
                    entry.Loaded();
                if (allLoaded && AllDataLoaded != null)
                    AllDataLoaded(this, EventArgs.Empty);
            });
        }
    }
}
