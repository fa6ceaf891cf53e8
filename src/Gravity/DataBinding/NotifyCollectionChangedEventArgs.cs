/*
 * Carries one collection change to CollectionChanged handlers. Its constructors cover a reset with
 * no items, the adding or removing of a single item, and the replacing of one item by another at
 * the same index. Item lists that are not used stay null, and indexes that are not used stay -1.
 */
using System;
using System.Collections;

namespace Gravity.DataBinding
{
    /// <summary>
    /// What changed in a collection: the action, the items added or removed and where.
    /// </summary>
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        public NotifyCollectionChangedAction Action { get; private set; }
        public IList NewItems { get; private set; }
        public IList OldItems { get; private set; }
        public int NewStartingIndex { get; private set; }
        public int OldStartingIndex { get; private set; }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action)
        {
            Action = action;
            // -1 means no position, as for a Reset or for the side of a change that is not used.
            NewStartingIndex = -1;
            OldStartingIndex = -1;
        }

        /// <summary>
        /// Add puts changedItem in NewItems, Remove in OldItems.
        /// </summary>
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem, int index)
            : this(action)
        {
            // Any action other than Remove, such as Add, fills the new side.
            if (action == NotifyCollectionChangedAction.Remove)
            {
                OldItems = new object[] { changedItem };
                OldStartingIndex = index;
            }
            else
            {
                NewItems = new object[] { changedItem };
                NewStartingIndex = index;
            }
        }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem, int index)
            : this(action)
        {
            // Replace fills both sides with the same index, so replacing list slot 3 gives 3 as
            // both starting indexes.
            NewItems = new object[] { newItem };
            OldItems = new object[] { oldItem };
            NewStartingIndex = index;
            OldStartingIndex = index;
        }
    }
}
