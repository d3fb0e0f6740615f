using System;
using System.Collections;
using System.Collections.Generic;

namespace Evvador
{
    /// <summary>
    /// Writes and the keyed reads (ContainsKey, the indexer getter, Contains) take the lock on
    /// SyncRoot, so a read never meets a resize. Count and enumeration read the inner dictionary
    /// without it. Because Monitor locks are reentrant, a
    /// caller holding SyncRoot can still call the locked members for multi-step work.
    /// </summary>
    public class ThreadSafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        // object to lock for synchronization
        readonly object m_syncRoot = new object();

        // internal dictionary that actually stores items
        Dictionary<TKey, TValue> m_dictionary = new Dictionary<TKey, TValue>();

        #region IDictionary<TKey,TValue> Members

        /// <summary>
        /// Adds an element with the specified key and value into the ThreadSafeDictionary.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(TKey key, TValue value)
        {
            // lock here...
            lock (SyncRoot)
            {
                // A key that is already present makes this throw ArgumentException. The indexer
                // setter overwrites instead.
                m_dictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Determines if the ThreadSafeDictionary contains an element with the specified key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(TKey key)
        {
            lock (SyncRoot)
            {
                return m_dictionary.ContainsKey(key);
            }
        }

        /// <summary>
        /// Gets a collection containing the keys of the ThreadSafeDictionary.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get
            {
                ICollection<TKey> returnValue = null;
                lock (SyncRoot)
                {
                    // Returns the inner dictionary's live key view, not a copy. The lock covers
                    // only fetching it, and later changes show through.
                    returnValue = m_dictionary.Keys;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Removes an element from the ThreadSafeDictionary.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(TKey key)
        {
            bool returnValue;
            lock (SyncRoot)
            {
                // Returns false when the key is absent.
                returnValue = m_dictionary.Remove(key);
            }
            return returnValue;
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            bool returnValue;
            lock (SyncRoot)
            {
                // On a missing key, value is default(TValue) and the result is false.
                returnValue = m_dictionary.TryGetValue(key, out value);
            }
            return returnValue;
        }

        /// <summary>
        /// Gets a collection containing the values in the ThreadSafeDictionary.
        /// </summary>
        public ICollection<TValue> Values
        {
            get
            {
                ICollection<TValue> returnValue = null;
                lock (SyncRoot)
                {
                    // Live view of the inner values, as with Keys.
                    returnValue = m_dictionary.Values;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Retrieves a value by key from the ThreadSafeDictionary.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException.
            get
            {
                lock (SyncRoot)
                {
                    return m_dictionary[key];
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    // Adds the key when absent, otherwise replaces its value.
                    m_dictionary[key] = value;
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Adds an item to the ThreadSafeDictionary.
        /// </summary>
        /// <param name="item"></param>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            // lock here...
            lock (SyncRoot)
            {
                ((ICollection<KeyValuePair<TKey, TValue>>)m_dictionary).Add(item);
            }
        }

        /// <summary>
        /// Removes all items from the ThreadSafeDictionary.
        /// </summary>
        public void Clear()
        {
            // lock here...
            lock (SyncRoot)
            {
                m_dictionary.Clear();
            }
        }

        /// <summary>
        /// Determines if an item is in the ThreadSafeDictionary.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (SyncRoot)
            {
                return ((ICollection<KeyValuePair<TKey, TValue>>)m_dictionary).Contains(item);
            }
        }

        /// <summary>
        /// Copies the entire contents of the ThreadSafeDictionary into an array
        /// </summary>
        /// <remarks>
        /// The arrayIndex is the zero-based index in the target array at which copying begins.
        /// Copying occurs starting at that index.
        /// </remarks>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // lock here...
            lock (SyncRoot)
            {
                ((ICollection<KeyValuePair<TKey, TValue>>)m_dictionary).CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// Gets the number of items contained in the ThreadSafeDictionary.
        /// </summary>
        public int Count
        {
            get
            {
                // BCL dictionary does not block on count
                return m_dictionary.Count;
            }
        }

        /// <summary>
        /// Indicates whether the ThreadSafeDictionary can be modified (i.e. items can be added/removed)
        /// </summary>
        public bool IsReadOnly
        {
            // Always false, so ICollection callers may add and remove.
            get
            {
                // all ThreadSafeDictionaries can be modified
                return false;
            }
        }

        /// <summary>
        /// Provides a lock to allow thread synchronization
        /// </summary>
        public object SyncRoot
        {
            // The same object every locked member uses. Holding it externally blocks all writes.
            get
            {
                return m_syncRoot;
            }
        }

        /// <summary>
        /// Removes an item from the ThreadSafeDictionary.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            bool returnValue;
            lock (SyncRoot)
            {
                // Removes only when both the key and the value match.
                returnValue = ((ICollection<KeyValuePair<TKey, TValue>>)m_dictionary).Remove(item);
            }
            return returnValue;
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Gets an enumerator for the ThreadSafeDictionary.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Enumerates the inner dictionary directly. A write during enumeration makes MoveNext
            // throw InvalidOperationException, so hold SyncRoot while iterating.
            return ((IDictionary<TKey, TValue>)m_dictionary).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Gets an enumerator for the ThreadSafeDictionary
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IDictionary<TKey, TValue>)m_dictionary).GetEnumerator();
        }

        #endregion
    }
}
