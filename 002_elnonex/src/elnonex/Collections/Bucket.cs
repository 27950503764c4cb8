using System;

namespace ELNONEX.Collections
{
    /// <summary>
    /// Fixed-capacity store whose items are handed out one after another. A new round, shuffled,
    /// starts after the last item.
    /// </summary>
    public class Bucket <T>
    {
        private T[] m_items;
        private int m_count;
        private int m_nextPickIdx;

        public Bucket( int size = 0)
        {
            SetSize(size);
        }

        /// <summary>
        /// Discards all stored items. A size of zero or less leaves the bucket unable to accept
        /// items.
        /// </summary>
        public void SetSize( int size )
        {
            m_count = 0;
            m_items = null;
            m_nextPickIdx = 0;

            if (size > 0)
            {
                m_items = new T[size];
            }
        }

        /// <summary>
        /// Returns false once capacity is reached or when the bucket has no storage.
        /// </summary>
        public bool AddItem( T item )
        {
            if (m_items == null || m_count >= m_items.Length)
            {
                return false;
            }

            m_items[m_count] = item;
            m_count++;

            return true;
        }
        
        public void Shuffle()
        {
            m_nextPickIdx = 0;

            if( m_items == null || m_count < 2 )
            {
                return;
            }

            var r = new System.Random();
            int k = 0;
            for( int i = 0; i < m_count; i++ )
            {
                // Generate random index
                k = i;
                while( k == i )
                {
                    k = r.Next( 0, 1000 ) % m_count;
                }

                // Swap elements
                var tmp = m_items[i];
                m_items[i] = m_items[k];
                m_items[k] = tmp;
            }
        }

        public T Pick()
        {
            if (m_items == null)
            {
                return default(T);
            }

            // After the last stored item, the items are shuffled and picking restarts from index 0.
            // With storage but no items added, this returns the empty first slot, default(T).
            if (m_nextPickIdx >= m_count)
            {
                Shuffle();
            }

            var item = m_items[m_nextPickIdx];
            m_nextPickIdx++;

            return item;
        }
    }
}
