/*
 * Holds one tile's image bytes and reports their length as BytesUsed for ICacheable.
 */
using System;

using Evvador.Interfaces;

namespace Evvador.Mapping
{
    public class Tile : ITile, ICacheable
    {
        private byte[] m_buffer;

        public Tile(byte[] buffer)
        {
            m_buffer = buffer;
        }

        #region ICacheable Members

            public long BytesUsed
            {
                get
                {
                    return m_buffer.Length;
                }
            }

        #endregion

        #region ITile Members

            public byte[] Buffer
            {
                get
                {
                    return m_buffer;
                }
                // The array is kept by reference, and BytesUsed follows whichever array is set;
                // with a null buffer, BytesUsed throws.
                set
                {
                    m_buffer = value;
                }
            }

        #endregion
    }
}
