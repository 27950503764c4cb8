namespace SimpleUnitTesting
{
    /// <summary>
    /// A toggle that starts in the given state and calls the marked method with its new state; the
    /// method takes one bool. The starting state is only shown, the method is not called with it.
    /// </summary>
    public class TestToggleAttribute : TestAttribute
    {
        private bool m_defaultValue;

        public TestToggleAttribute(bool defaultValue)
        {
            m_defaultValue = defaultValue;
        }

        public bool DefaultValue
        {
            get { return m_defaultValue; }
        }
    }
}
