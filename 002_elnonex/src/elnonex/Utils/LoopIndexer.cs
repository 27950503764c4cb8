/*
 * Walks a list in a cycle: the index starts at zero and moves forward or back, wrapping at either
 * end.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ELNONEX.Utils
{
    public class LoopIndexer<T>
    {
        List<T> m_list;
        int m_curIdx;

        public LoopIndexer(List<T> list)
        {
            this.m_list = list;
        }

        public int GetCurIdx()
        {
            return m_curIdx;
        }

        public T GetCurValue()
        {
            // The index is not checked here, so an empty list, or a list shortened after moving,
            // throws on read.
            return m_list[GetCurIdx()];
        }

        public void MoveNext()
        {
            this.m_curIdx++;

            // Example with 3 items: from index 2, MoveNext wraps to 0; from 0, MovePrev wraps to
            // 2.
            if (this.m_curIdx >= this.m_list.Count)
            {
                this.m_curIdx = 0;
            }
        }

        public void MovePrev()
        {
            this.m_curIdx--;

            if (this.m_curIdx < 0)
            {
                this.m_curIdx = this.m_list.Count - 1;
            }
        }
    }
}
