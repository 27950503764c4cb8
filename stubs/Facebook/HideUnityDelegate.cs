// Stand-in for the Facebook SDK for Unity (Facebook.Unity.HideUnityDelegate): called when a Facebook
// dialog would hide or show the game.
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
