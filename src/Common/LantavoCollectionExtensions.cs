namespace De.Lantavo.Common {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Extensions for the mailbox and other observable collections.
    /// </summary>
    public static class LantavoCollectionExtensions
    {
        #region Methods

        /// <summary>
        /// Inserts a mailbox before the first mailbox that sorts after it by
        /// <see cref="LantavoMailboxInfo.CreateSortKey"/>.
        /// </summary>
        /// <param name="collection">The collection, in sort order.</param>
        /// <param name="mailboxInfo">The mailbox.</param>
        public static void InsertMailboxInfo(this ObservableCollection<LantavoMailboxInfo> collection, LantavoMailboxInfo mailboxInfo)
        {
            collection.Insert(FindSortedIndex(collection, mailboxInfo), mailboxInfo);
        }

        /// <summary>
        /// Moves a mailbox whose sort key changed to its place in sort order.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="mailboxInfo">The mailbox.</param>
        /// <returns>False when the mailbox is not in the collection or the other mailboxes are not in sort order, so that no place can be found.</returns>
        public static bool UpdateMailboxPosition(this ObservableCollection<LantavoMailboxInfo> collection, LantavoMailboxInfo mailboxInfo)
        {
            var index = collection.IndexOf(mailboxInfo);
            if (index < 0)
            {
                return false;
            }

            var others = collection.Where(x => x != mailboxInfo).ToList();
            var comparer = Comparer<Tuple<string, int>>.Default;
            for (var i = 1; i < others.Count; i++)
            {
                if (comparer.Compare(LantavoMailboxInfo.CreateSortKey(others[i - 1]), LantavoMailboxInfo.CreateSortKey(others[i])) > 0)
                {
                    return false;
                }
            }

            var newIndex = FindSortedIndex(others, mailboxInfo);
            if (newIndex != index)
            {
                collection.Move(index, newIndex);
            }

            return true;
        }

        /// <summary>
        /// Puts the items in the order of their keys by moving them, so the instances stay.
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <param name="collection">The collection.</param>
        /// <param name="keySelector">Gets an item's key.</param>
        public static void ReorderCollection<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector)
        {
            var sorted = collection.OrderBy(keySelector).ToList();
            var comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < sorted.Count; i++)
            {
                var index = i;
                while (!comparer.Equals(collection[index], sorted[i]))
                {
                    index++;
                }

                if (index != i)
                {
                    collection.Move(index, i);
                }
            }
        }

        /// <summary>
        /// Replaces the content of a collection. The items are read before the collection is cleared.
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="collection">The collection.</param>
        /// <param name="items">The new items.</param>
        public static void ClearAndAdd<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            var list = items.ToList();
            collection.Clear();
            foreach (var item in list)
            {
                collection.Add(item);
            }
        }

        private static int FindSortedIndex(IList<LantavoMailboxInfo> sortedMailboxes, LantavoMailboxInfo mailboxInfo)
        {
            var comparer = Comparer<Tuple<string, int>>.Default;
            var key = LantavoMailboxInfo.CreateSortKey(mailboxInfo);
            var index = 0;
            while (index < sortedMailboxes.Count && comparer.Compare(LantavoMailboxInfo.CreateSortKey(sortedMailboxes[index]), key) <= 0)
            {
                index++;
            }

            return index;
        }

        #endregion // Methods
    }
}
