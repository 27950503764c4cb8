/*
 * Declares a show/hide contract and a MonoBehaviour base whose Show and Hide do nothing unless
 * overridden.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ELNONEX.UI
{
    public interface IHideableUI
    {
        void Show();
        void Hide();
    }

    public class MonoBehaviourUi : MonoBehaviour, IHideableUI
    {
        public virtual void Show()
        {
        }

        public virtual void Hide()
        {
        }
    }
}
