/*
 * Wraps a private Dictionary and raises change events after every write, so bindings can watch the
 * whole map or an indexed entry. Every mutation (indexer set, Clear, AddRange) goes through
 * OnChanged, which raises a Reset collection change and then property changes for the indexer and
 * Count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ProducerAccessApp.Core.Collections
{
    /// <summary>
    /// A dictionary whose changes are announced, so bindings on an entry (e.g. Errors[Name]) follow it.
    /// A missing key reads as null.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public TValue this[TKey key]
        {
            get => _items.TryGetValue(key, out var value) ? value : default(TValue);
            set
            {
                // Assignment adds a new key or overwrites an existing one. No Remove is offered,
                // so entries leave only through Clear.
                _items[key] = value;
                OnChanged();
            }
        }

        public int Count => _items.Count;

        public bool ContainsKey(TKey key) => _items.ContainsKey(key);

        public void Clear()
        {
            _items.Clear();
            OnChanged();
        }

        public void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            // A later pair whose key is already present overwrites the earlier value. The events
            // fire once for the whole batch, even when the batch is empty.
            foreach (var item in items)
                _items[item.Key] = item.Value;
            OnChanged();
        }

        private void OnChanged()
        {
            // Reset rather than Add or Replace, because no per-item change list is kept; listeners
            // must reread everything.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            // Tells indexer bindings to re-read every key, since the event does not name a single
            // changed key.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
        }

        /// <summary>
        /// Enumerates the live dictionary, so writing to it mid-enumeration makes the enumerator
        /// throw.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
