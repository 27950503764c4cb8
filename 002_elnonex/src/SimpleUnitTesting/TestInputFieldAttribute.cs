namespace SimpleUnitTesting
{
    /// <summary>
    /// An input field that calls the marked method with its text when editing ends; the method takes
    /// one string.
    /// </summary>
    public class TestInputFieldAttribute : TestAttribute
    {
        public TestInputFieldAttribute()
        {
        }
    }
}
