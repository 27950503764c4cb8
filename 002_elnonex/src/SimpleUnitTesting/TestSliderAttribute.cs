namespace SimpleUnitTesting
{
    /// <summary>
    /// A slider from minValue to maxValue that starts at defaultValue and calls the marked method with
    /// its new value; the method takes one float. With wholeNumbers the value is rounded.
    /// </summary>
    public class TestSliderAttribute : TestAttribute
    {
        private float m_minValue;
        private float m_maxValue;
        private float m_defaultValue;
        private bool m_wholeNumbers;

        public TestSliderAttribute(float minValue, float maxValue, float defaultValue, bool wholeNumbers)
        {
            m_minValue = minValue;
            m_maxValue = maxValue;
            m_defaultValue = defaultValue;
            m_wholeNumbers = wholeNumbers;
        }

        public float MinValue
        {
            get { return m_minValue; }
        }

        public float MaxValue
        {
            get { return m_maxValue; }
        }

        public float DefaultValue
        {
            get { return m_defaultValue; }
        }

        public bool WholeNumbers
        {
            get { return m_wholeNumbers; }
        }
    }
}
