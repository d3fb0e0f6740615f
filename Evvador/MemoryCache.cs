using System;
using System.Collections.Generic;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// Keeps values in memory by key and counts the bytes they use. Safe to use from the tile
    /// download threads.
    /// </summary>
    public class MemoryCache<TKey, TValue> : ICache<TKey, TValue>, ICacheable
        where TKey : IComparable<TKey>
        where TValue : ICacheable
    {
        private Dictionary<TKey, TValue> m_items = new Dictionary<TKey, TValue>();
        private long m_bytesUsed;

        public MemoryCache()
        {
        }

        public TValue this[TKey key]
        {
            get { lock (m_items) { return m_items[key]; } }
        }

        public long BytesUsed
        {
            get { lock (m_items) { return m_bytesUsed; } }
        }

        public bool ContainsKey(TKey key)
        {
            lock (m_items) { return m_items.ContainsKey(key); }
        }

        /// <summary>
        /// Adding a key again replaces its value.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            lock (m_items)
            {
                Remove(key);
                m_items.Add(key, value);
                m_bytesUsed += value.BytesUsed;
            }
        }

        public void Remove(TKey key)
        {
            lock (m_items)
            {
                TValue value;
                if (m_items.TryGetValue(key, out value))
                {
                    m_bytesUsed -= value.BytesUsed;
                    m_items.Remove(key);
                }
            }
        }

        public void PurgeAll()
        {
            lock (m_items)
            {
                m_items.Clear();
                m_bytesUsed = 0;
            }
        }
    }
}
