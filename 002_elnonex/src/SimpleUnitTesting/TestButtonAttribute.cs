namespace SimpleUnitTesting
{
    /// <summary>
    /// A button that calls the marked method, which takes no arguments.
    /// </summary>
    public class TestButtonAttribute : TestAttribute
    {
        public TestButtonAttribute()
        {
        }
    }
}
