namespace SimpleUnitTesting
{
    /// <summary>
    /// A dropdown of the given options that calls the marked method with the chosen option; the
    /// method takes one Dropdown.OptionData.
    /// </summary>
    public class TestDropdownAttribute : TestAttribute
    {
        private string[] m_options;

        public TestDropdownAttribute(params string[] options)
        {
            m_options = options;
        }

        public string[] Options
        {
            get { return m_options; }
        }
    }
}
