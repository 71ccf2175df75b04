/*
 * Extends the observable collection with bulk operations that change the underlying Items list
 * directly, so no per-item notifications fire, and then raise one collection-changed event for the
 * whole batch. AddRange and InsertRange report a single Add, ReplaceAll a Reset, and ReplaceRange
 * a Replace carrying both the new and the old items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Utilities.ExtendedClasses
{
    /// <summary>
    /// This class is a ObservableCollection that can handle List AddRange events.
    /// </summary>
    public class ObservableSmartCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Standard Constructor.
        /// </summary>
        public ObservableSmartCollection():base()
        {

        }

        /// <summary>
        /// Constructor which takes an IEnumerable.
        /// </summary>
        public ObservableSmartCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// Constructor which takes a list.
        /// </summary>
        public ObservableSmartCollection(List<T> list) : base(list)
        {
        }

        public void AddRange(IEnumerable<T> range)
        {
            // The count before appending is the position of the first new item, which the Add
            // event reports as its starting index.
            int index = Items.Count;

            foreach (var item in range)
                Items.Add(item);

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, range.ToList(), index));
        }

        public void ReplaceAll(IEnumerable<T> range)
        {
            // Reset tells listeners to re-read the whole collection, so the event carries no old
            // or new items.
            Items.Clear();

            foreach (var item in range)
                Items.Add(item);

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ReplaceRange(int index, IEnumerable<T> range)
        {
            // Old items are captured before the loop overwrites them; with index 2 and three new
            // items, positions 2, 3 and 4 are saved and then replaced.
            var oldItems = Items.Skip(index).Take(range.Count()).ToList();

            int currentIndex = index;
            foreach (var item in range)
            {
                Items.RemoveAt(currentIndex);
                Items.Insert(currentIndex++, item);
            }

            // A replace leaves Count unchanged, so only the collection event is raised here.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, range.ToList(), oldItems, index));
        }

        public void InsertRange(int index, IEnumerable<T> range)
        {
            // Each item goes right after the one before it, so the range keeps its order starting
            // at index.
            int j = index;
            foreach (var item in range)
                Items.Insert(j++, item);

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, range.ToList(), index));
        }
    }
}
