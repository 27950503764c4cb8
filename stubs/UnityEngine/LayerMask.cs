// Stand-in for Unity's UnityEngine.LayerMask: a bit mask of layers; the layer names are Unity's built-in ones
// and any other name gets the next free number.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            lock (s_Names)
            {
                int index = s_Names.IndexOf(layerName);
                if (index < 0 && s_Names.Count < 32)
                {
                    s_Names.Add(layerName);
                    index = s_Names.Count - 1;
                }
                return index;
            }
        }
    }
}
