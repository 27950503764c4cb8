// Stand-in for Unity's UnityEngine.Events.UnityAction: the callback type that UI events and the game's
// handlers pass to AddListener/RemoveListener.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
