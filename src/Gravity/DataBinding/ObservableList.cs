/*
 * Builds on Collection<T>, whose public Add, Insert, Remove, indexer setter and Clear all go
 * through the four protected methods overridden here. Each override applies the change first and
 * then raises CollectionChanged, so handlers see the list already updated, with the item and its
 * index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Gravity.DataBinding
{
    /// <summary>
    /// List that reports each addition, removal, replacement and clearing to its views.
    /// </summary>
    public class ObservableList<T> : Collection<T>, INotifyCollectionChanged
    {
        public event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;

        public ObservableList()
        {
        }

        /// <summary>
        /// The items are copied into a new List, so later changes to the passed-in sequence do not
        /// reach this list; no events are raised for these first items.
        /// </summary>
        public ObservableList(IEnumerable<T> items) : base(new List<T>(items))
        {
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal so the event can carry it with its former index;
            // removing index 2 from [a, b, c] reports c at 2.
            var item = this[index];
            base.RemoveItem(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        protected override void SetItem(int index, T item)
        {
            // The old item is read before it is overwritten, so the Replace event can carry both
            // items.
            var oldItem = this[index];
            base.SetItem(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Reset lists no old items, so handlers cannot tell what was removed and must reread
            // the list.
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Raise(NotifyCollectionChangedEventArgs args)
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
