namespace ELNONEX
{
    /// <summary>
    /// Gives the one scene object of type T, found once in the loaded scene; null while the scene
    /// holds none.
    /// </summary>
    public static class ServiceLocator<T> where T : class
    {
        private static T m_instance;

        public static T Instance
        {
            get
            {
                // A destroyed scene object compares equal to null, so it is looked up again.
                if (m_instance == null || (m_instance is UnityEngine.Object && (m_instance as UnityEngine.Object) == null))
                {
                    m_instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
                }

                return m_instance;
            }
        }
    }
}
