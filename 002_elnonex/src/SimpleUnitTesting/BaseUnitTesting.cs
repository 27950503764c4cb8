using System;
using System.Reflection;
using UnityEngine;

namespace SimpleUnitTesting
{
    /// <summary>
    /// Base of the debug panel's test components: the panel lists the public methods marked with a
    /// TestAttribute and calls them from the control it builds for each.
    /// </summary>
    public class BaseUnitTesting : MonoBehaviour
    {
        /// <summary>
        /// The marked public methods, in the order they are declared.
        /// </summary>
        public MethodInfo[] GetTestMethods()
        {
            MethodInfo[] methods = Array.FindAll(GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public),
                method => method.IsDefined(typeof(TestAttribute), true));
            Array.Sort(methods, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
            return methods;
        }

        /// <summary>
        /// Calls a marked method; value is passed when the method takes an argument and ignored when
        /// it takes none.
        /// </summary>
        public void RunTest(MethodInfo method, object value)
        {
            method.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { value });
        }
    }
}
