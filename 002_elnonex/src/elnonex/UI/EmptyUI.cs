/*
 * A screen that adds no prefab or behaviour beyond ScreenBase.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
    public class EmptyUI : ScreenBase
    {
        public EmptyUI()
        {
        }
    }
}
