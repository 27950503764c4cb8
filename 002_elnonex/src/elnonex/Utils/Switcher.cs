/*
 * Keeps an ordered list of Unity objects. Switch runs the on callback for the item at the given
 * index and the off callback for every other item, so at most one is on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ELNONEX.Utils
{
    public class Switcher<T> where T : UnityEngine.Object
    {
        Action<T> m_turnOnCallback;
        Action<T> m_turnOffCallback;
        List<T> m_list = new List<T>();

        public Switcher(Action<T> turnOnCallback, Action<T> turnOffCallback)
        {
            m_turnOnCallback = turnOnCallback;
            m_turnOffCallback = turnOffCallback;
        }

        public void Add(T t)
        {
            m_list.Add(t);
        }

        /// <summary>
        /// An index outside the list runs the off callback for every item, and a null callback is
        /// skipped.
        /// </summary>
        public void Switch(int index)
        {
            // Starting at -1 means the first item, after its increment, is compared as index 0.
            int idx = -1;
            foreach (T t in m_list)
            {
                idx++;

                if (index == idx)
                {
                    if (m_turnOnCallback != null)
                    {
                        m_turnOnCallback(t);
                    }
                }
                else
                {
                    if (m_turnOffCallback != null)
                    {
                        m_turnOffCallback(t);
                    }
                }
            }
        }
    }
}
