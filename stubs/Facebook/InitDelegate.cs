// Stand-in for the Facebook SDK for Unity (Facebook.Unity.InitDelegate): called once FB.Init is done.
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
