/*
 * Lends out Segmentation objects from a fixed pool of 30 so that one need not be allocated per
 * event. The pool is filled lazily on the first Create. Create scans round-robin from m_nextPoolId
 * for a free slot, marks it taken, then clears it and sets its name. ReturnSegment frees a slot by
 * its id. When every slot is taken, Create hands out a new object with id -1, which ReturnSegment
 * ignores.
 */
using System.Collections.Generic;

namespace ELNONEX.Countly
{
    public class Segmentation
    {
        public int id;
        public string name;
        Dictionary<string, string> m_dict = new Dictionary<string, string>();

        public Segmentation(int id)
        {
            this.id = id;
        }

        public void Clear()
        {
            m_dict.Clear();
        }

        public void AddSegment(string key, string value)
        {
            // Dictionary.Add throws on a duplicate key, so each segment key may be added only once
            // between Clear calls.
            m_dict.Add(key, value);
        }

        public Dictionary<string, string> GetSegments()
        {
            // Returns the live dictionary rather than a copy, so the Clear on reuse also empties
            // any reference a caller still holds.
            return m_dict;
        }
    }

    public class SegmentationBuilder
    {
        const int POOL_COUNT = 30;

        static Segmentation[] m_pool = new Segmentation[POOL_COUNT];
        static bool[] m_poolFree = new bool[POOL_COUNT];
        static bool m_inited = false;
        static int m_nextPoolId = 0;

        static void init()
        {
            if (m_inited)
            {
                return;
            }
            m_inited = true;
            // Every slot starts free, and its array index doubles as its id so ReturnSegment can
            // find it.
            for (int i = 0; i < POOL_COUNT; i++)
            {
                m_pool[i] = new Segmentation(i);
                m_poolFree[i] = true;
            }
        }

        public static Segmentation Create(string eventName)
        {
            init();
            var startPoolId = m_nextPoolId;
            Segmentation seg = null;

            // Example: if m_nextPoolId is 5, slot 5 is taken and slot 6 is free, the loop returns
            // slot 6 and leaves m_nextPoolId at 7.
            for (; ; )
            {
                if (m_poolFree[m_nextPoolId])
                {
                    seg = m_pool[m_nextPoolId];
                    m_poolFree[m_nextPoolId] = false;
                    IncNextPoolId();
                    break;
                }
                else
                {
                    IncNextPoolId();
                    // Coming back to the starting slot means all 30 slots were checked and every
                    // one is taken.
                    if (m_nextPoolId == startPoolId)
                    {
                        RiDebug.LogWarning("Ran out of segments! Need to increase the pool size");
                        seg = new Segmentation(-1);
                        break;
                    }
                }
            }

            seg.Clear();
            seg.name = eventName;

            return seg;
        }

        public static void ReturnSegment(int id)
        {
            // The range check keeps the -1 overflow objects, and any id outside 0..29, from
            // touching the free flags.
            if (id > -1 && id < POOL_COUNT)
            {
                m_poolFree[id] = true;
            }
        }

        static void IncNextPoolId()
        {
            m_nextPoolId++;
            // Wraps 29 back to 0 so the scan cycles through the pool.
            if (m_nextPoolId == POOL_COUNT)
            {
                m_nextPoolId = 0;
            }
        }
    }
}
