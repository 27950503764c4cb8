/*
 * Crash calls itself with no exit condition, so every call recurses until the stack overflows.
 */
using UnityEngine;
using SimpleUnitTesting;

namespace ELNONEX.Utils
{
    public class CrashGenerator
    {
        public CrashGenerator()
        {

        }

        static public void Crash()
        {
            Crash();
        }
    }
}
