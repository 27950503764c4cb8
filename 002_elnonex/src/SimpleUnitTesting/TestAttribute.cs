using System;

namespace SimpleUnitTesting
{
    /// <summary>
    /// Marks a public method of a BaseUnitTesting component as an action of the debug panel; each
    /// kind of mark decides which control the panel builds for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public abstract class TestAttribute : Attribute
    {
    }
}
