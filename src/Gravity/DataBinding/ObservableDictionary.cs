/*
 * Wraps a Dictionary and raises CollectionChanged after each change made through the indexer, Add,
 * Remove or Clear. Reads and enumeration pass straight to the inner dictionary. Handlers receive
 * KeyValuePair items, and -1 as the index, because a dictionary has no positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Dictionary that reports each addition, removal, replacement and clearing; the changed items
    /// are KeyValuePair entries and the index is always -1.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        /// <summary>
        /// The only storage; Keys and Values return its own collections.
        /// </summary>
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;

        public TValue this[TKey key]
        {
            get { return dictionary[key]; }
            set
            {
                TValue oldValue;
                // An existing key gives a Replace with the new and old pairs, while a missing key
                // goes to Add and raises Add instead. Setting key "gold" from 5 to 7 reports the
                // new pair (gold, 7) and the old pair (gold, 5).
                if (dictionary.TryGetValue(key, out oldValue))
                {
                    dictionary[key] = value;
                    Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, oldValue), -1));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public ICollection<TKey> Keys { get { return dictionary.Keys; } }
        public ICollection<TValue> Values { get { return dictionary.Values; } }
        public int Count { get { return dictionary.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(TKey key, TValue value)
        {
            // Dictionary.Add throws on a duplicate key before any event is raised, so a failed Add
            // reports nothing.
            dictionary.Add(key, value);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value), -1));
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(TKey key)
        {
            TValue value;
            // A missing key returns false and raises nothing.
            if (!dictionary.TryGetValue(key, out value))
            {
                return false;
            }
            // The value is kept from TryGetValue so the Remove event can carry the whole pair.
            dictionary.Remove(key);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value), -1));
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes only when both key and value match; a key that holds another value stays,
            // and the result is false.
            return Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            dictionary.Clear();
            // Reset is raised even when the dictionary was already empty, and it lists no items,
            // so handlers must read the dictionary again.
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // The collection interface compares the value as well as the key, using the pair's
            // default equality.
            return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Enumerating reads the inner dictionary directly, so changing this dictionary during
            // a loop throws as it would for a plain Dictionary.
            return dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }

        private void Raise(NotifyCollectionChangedEventArgs args)
        {
            // The local copy keeps the null test and the call on the same delegate.
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
