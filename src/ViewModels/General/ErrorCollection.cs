/*
 * Keeps one message per property under a lock on _errors, which also guards the groups, and
 * notifies bindings after each change; the indexer answers for a property or for a group of
 * properties.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;

namespace iBardWpfClient.ViewModels.General
{
    /// <summary>
    /// Validation messages of a view model by property name; groups name sets of properties that
    /// a view shows together.
    /// </summary>
    public class ErrorCollection : ObservableObject
    {
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        /// <summary>
        /// Maps a group name to its member property names in the order they were added; a property
        /// may appear in several groups.
        /// </summary>
        private readonly Dictionary<string, List<string>> _groups = new Dictionary<string, List<string>>();

        public bool HasError
        {
            get { lock (_errors) { return _errors.Count > 0; } }
        }

        public string FirstError
        {
            get { lock (_errors) { return _errors.Values.FirstOrDefault(); } }
        }

        /// <summary>
        /// The message of a property, or of the first failing property of a group.
        /// </summary>
        public string this[string name]
        {
            get
            {
                lock (_errors)
                {
                    string message;
                    // A property's own message wins, so a group that has the same name as a
                    // property is never consulted for that name.
                    if (_errors.TryGetValue(name, out message))
                    {
                        return message;
                    }
                    List<string> members;
                    // Members are searched in insertion order: if group G holds A and then B and
                    // both fail, G gives A's message.
                    return _groups.TryGetValue(name, out members)
                        ? members.Where(_errors.ContainsKey).Select(member => _errors[member]).FirstOrDefault()
                        : null;
                }
            }
        }

        public bool ContainsError(string propertyName)
        {
            lock (_errors)
            {
                return _errors.ContainsKey(propertyName);
            }
        }

        public void AddError(string propertyName, string message)
        {
            lock (_errors)
            {
                // Overwrites any earlier message and notifies even when the text is unchanged.
                _errors[propertyName] = message;
            }
            RaiseChanged();
        }

        public void RemoveError(string propertyName)
        {
            bool removed;
            lock (_errors)
            {
                removed = _errors.Remove(propertyName);
            }
            // No notification is sent when the property had no message.
            if (removed)
            {
                RaiseChanged();
            }
        }

        internal void AddGroup(string group)
        {
            lock (_errors)
            {
                // Adding a group twice keeps its existing members.
                if (!_groups.ContainsKey(group))
                {
                    _groups.Add(group, new List<string>());
                }
            }
        }

        internal void AddToGroup(string group, string propertyName)
        {
            AddGroup(group);
            lock (_errors)
            {
                _groups[group].Add(propertyName);
            }
        }

        private void RaiseChanged()
        {
            RaisePropertyChanged(() => HasError);
            // Item[] makes WPF read every indexer binding again, since any change can alter a
            // group's message.
            RaisePropertyChanged("Item[]");
        }
    }
}
