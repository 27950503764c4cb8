/*
 * Declares ReassignShader as an extension method on both GameObject and Material; both bodies are
 * empty, so calls do nothing.
 */
using UnityEngine;

[System.Obsolete("This class should only work in Unity Editor")]
public static class ApplyShader
{
    public static void ReassignShader(this GameObject parent)
    {

    }

    public static void ReassignShader(this Material material)
    {

    }

}
