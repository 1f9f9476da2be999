/*
 * Wraps a caller's list with copy-on-write behaviour. Reads go straight to the wrapped list, and
 * the first mutating call copies it into a private List<TItem>, so changes made through this
 * wrapper never reach the caller's list. Until that first write, changes the caller makes to its
 * own list are visible here; after it, the two lists are independent.
 */
using System.Collections;
using System.Collections.Generic;

namespace Brironix.Utilities
{
    public class ImmutableBaseList<TItem> : IList<TItem>
    {
        private IList<TItem> data;
        /// <summary>
        /// True until the first mutation. It guards the one-time copy so that later writes reuse
        /// the private list.
        /// </summary>
        private bool usingOriginalData = true;

        public ImmutableBaseList(IList<TItem> data)
        {
            this.data = data;
        }

        public int Count
        {
            get
            {
                return data.Count;
            }
        }

        /// <summary>
        /// Reports false because writes are allowed; they land on the private copy.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public TItem this[int index]
        {
            get
            {
                return data[index];
            }
            set
            {
                EnsureUsingCopyOfOriginalData();
                data[index] = value;
            }
        }

        public void Add(TItem item)
        {
            EnsureUsingCopyOfOriginalData();
            data.Add(item);
        }

        public void Clear()
        {
            EnsureUsingCopyOfOriginalData();
            data.Clear();
        }

        public bool Contains(TItem item)
        {
            return data.Contains(item);
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            data.CopyTo(array, arrayIndex);
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return data.GetEnumerator();
        }

        public int IndexOf(TItem item)
        {
            return data.IndexOf(item);
        }

        public void Insert(int index, TItem item)
        {
            EnsureUsingCopyOfOriginalData();
            data.Insert(index, item);
        }

        public bool Remove(TItem item)
        {
            EnsureUsingCopyOfOriginalData();
            return data.Remove(item);
        }

        public void RemoveAt(int index)
        {
            EnsureUsingCopyOfOriginalData();
            data.RemoveAt(index);
        }

        private void EnsureUsingCopyOfOriginalData()
        {
            if (usingOriginalData)
            {
                // Copies the current contents once. For example, wrapping [1, 2] and calling
                // Add(3) leaves the original as [1, 2] while this list becomes [1, 2, 3].
                data = new List<TItem>(data);
                usingOriginalData = false;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
