// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of the UI components. Its life-cycle methods
// are virtual, so the UI components and the game's own UI classes extend them; the engine stand-in calls them.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Nothing resizes rects here (no layout pass), so this is only called by a subclass that asks for it.
        /// </summary>
        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        /// <summary>
        /// On a blank placeholder (a prefab that no file holds), the part a prefab would have wired to this control:
        /// a blank child object of that name holding a T, as the engine stand-in fills a script's references.
        /// Elsewhere null: a control built from code has only what the code gives it.
        /// </summary>
        internal T PlaceholderPart<T>(string partName) where T : Component
        {
            if (!gameObject.IsPlaceholder)
            {
                return null;
            }
            return (T)Placeholders.Create(typeof(T), partName, gameObject, 1);
        }
    }
}
