/*
 * Resolves a component of type T from the GameObject tagged "Manager" on first access and caches
 * it in a static field, one per closed type T. If no tagged object exists, the getter returns null
 * and caches nothing, so the next access searches again.
 */
using System;
using UnityEngine;

/********* How To Use *********/
// class LuaManager : ManagerComponent<LuaManager>

// in starterScript.cs:
// ManagerComponent<LuaManager>.Instance.RunLuaFile();
/******************************/
[Obsolete("this class should not be used anymore, use Services instead")]
public class ManagerComponent<T> : MonoBehaviour where T : Component
{
    private static T m_instance;     //the static instance

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                var go = GameObject.FindGameObjectWithTag("Manager");
                if(go != null)
                    m_instance = go.GetComponent<T>();
                else
                    return null;
            }
            return m_instance;
        }
    }
}
