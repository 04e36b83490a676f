/*
 * Bulk changes write straight to the protected Items list, bypassing the per-item notifications of
 * Add and Clear, then raise the Count, indexer and collection notifications once at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// An observable collection that adds or replaces many items with a single change
    /// notification: Add with all new items for AddRange, Reset for ReplaceRange.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            // Throws if called from a CollectionChanged handler while several handlers are
            // attached.
            CheckReentrancy();

            // Enumerated once into a list; an empty input returns without raising anything.
            var newItems = collection.ToList();
            if (newItems.Count == 0)
                return;

            // With 3 items present and 2 added, the Add event reports start index 3.
            var startIndex = Items.Count;
            foreach (var item in newItems)
                Items.Add(item);

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, startIndex));
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            CheckReentrancy();

            var newItems = collection.ToList();
            // The list is built before clearing, so input that enumerates this collection still
            // reads the old items; an empty input still clears and raises Reset.
            Items.Clear();
            foreach (var item in newItems)
                Items.Add(item);

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
