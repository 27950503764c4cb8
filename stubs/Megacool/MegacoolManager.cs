// Stand-in for the Megacool SDK (MegacoolManager): the component Megacool captures a camera through;
// the stand-in captures nothing.
public class MegacoolManager : UnityEngine.MonoBehaviour
{
    public void Initialize()
    {
    }
}
