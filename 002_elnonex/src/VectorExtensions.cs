/*
 * Extension helpers for Unity math types. They cover exact per-component equality tests, copying a
 * matrix in place, normalising a vector within the XZ or XY plane, resetting a transform's local
 * pose, and searching a transform hierarchy by name.
 */
using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// Sets local position to zero, scale to one and rotation to identity, then returns the same
    /// transform so calls can be chained.
    /// </summary>
    public static Transform ResetLocal(this Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        t.localRotation = Quaternion.identity;
        return t;
    }

    /// <summary>
    /// Uses exact float equality with no tolerance. Values that differ only by rounding compare
    /// unequal, and a NaN component makes a value unequal even to itself. The Vector2, Vector4,
    /// Color, Quaternion and matrix overloads follow the same rule.
    /// </summary>
    public static bool Compare(this Vector3 lhs, Vector3 rhs)
    {
        return lhs.x == rhs.x &&
        lhs.y == rhs.y &&
        lhs.z == rhs.z;
    }

    public static bool Compare(this Vector2 lhs, Vector2 rhs)
    {
        return lhs.x == rhs.x &&
        lhs.y == rhs.y;
    }

    public static bool Compare(this Vector4 lhs, Vector4 rhs)
    {
        return lhs.x == rhs.x &&
        lhs.y == rhs.y &&
        lhs.z == rhs.z &&
        lhs.w == rhs.w;
    }
    public static bool Compare(this Color lhs, Color rhs)
    {
        return lhs.a == rhs.a &&
        lhs.r == rhs.r &&
        lhs.g == rhs.g &&
        lhs.b == rhs.b;
    }

    public static bool Compare(this Quaternion lhs, Quaternion rhs)
    {
        return lhs.x == rhs.x &&
        lhs.y == rhs.y &&
        lhs.z == rhs.z &&
        lhs.w == rhs.w;
    }

    /// <summary>
    /// rhs is passed by ref so the 16-float struct is not copied. lhs, as the extension receiver,
    /// is still passed by value.
    /// </summary>
    public static bool Compare(this Matrix4x4 lhs, ref Matrix4x4 rhs)
    {
        return lhs.m00 == rhs.m00 &&
        lhs.m01 == rhs.m01 &&
        lhs.m02 == rhs.m02 &&
        lhs.m03 == rhs.m03 &&
        lhs.m10 == rhs.m10 &&
        lhs.m11 == rhs.m11 &&
        lhs.m12 == rhs.m12 &&
        lhs.m13 == rhs.m13 &&
        lhs.m20 == rhs.m20 &&
        lhs.m21 == rhs.m21 &&
        lhs.m22 == rhs.m22 &&
        lhs.m23 == rhs.m23 &&
        lhs.m30 == rhs.m30 &&
        lhs.m31 == rhs.m31 &&
        lhs.m32 == rhs.m32 &&
        lhs.m33 == rhs.m33;
    }

    /// <summary>
    /// Non-extension form that takes both matrices by ref.
    /// </summary>
    public static bool Compare(ref Matrix4x4 lhs, ref Matrix4x4 rhs)
    {
        return lhs.m00 == rhs.m00 &&
        lhs.m01 == rhs.m01 &&
        lhs.m02 == rhs.m02 &&
        lhs.m03 == rhs.m03 &&
        lhs.m10 == rhs.m10 &&
        lhs.m11 == rhs.m11 &&
        lhs.m12 == rhs.m12 &&
        lhs.m13 == rhs.m13 &&
        lhs.m20 == rhs.m20 &&
        lhs.m21 == rhs.m21 &&
        lhs.m22 == rhs.m22 &&
        lhs.m23 == rhs.m23 &&
        lhs.m30 == rhs.m30 &&
        lhs.m31 == rhs.m31 &&
        lhs.m32 == rhs.m32 &&
        lhs.m33 == rhs.m33;
    }

    /// <summary>
    /// Overwrites every element of lhs in place with the matching element of rhs.
    /// </summary>
    public static void CopyFrom(ref Matrix4x4 lhs, ref Matrix4x4 rhs)
    {
        lhs.m00 = rhs.m00; lhs.m01 = rhs.m01; lhs.m02 = rhs.m02; lhs.m03 = rhs.m03;
        lhs.m10 = rhs.m10; lhs.m11 = rhs.m11; lhs.m12 = rhs.m12; lhs.m13 = rhs.m13;
        lhs.m20 = rhs.m20; lhs.m21 = rhs.m21; lhs.m22 = rhs.m22; lhs.m23 = rhs.m23;
        lhs.m30 = rhs.m30; lhs.m31 = rhs.m31; lhs.m32 = rhs.m32; lhs.m33 = rhs.m33;
    }

    /// <summary>
    /// The length comes from x and z only. y is divided too, then zeroed: (3,7,4) has length 5 and
    /// gives (0.6,0,0.8). A zero horizontal length returns the vector with only y cleared.
    /// </summary>
    public static Vector3 NormalizeXZ(this Vector3 v)
    {
        float length = Mathf.Sqrt(v.x * v.x + v.z * v.z);
        if (length != 0f)
            v /= length;
        v.y = 0f;
        return v;
    }

    /// <summary>
    /// Same as above, but also reports the horizontal length measured before dividing.
    /// </summary>
    public static Vector3 NormalizeXZ(this Vector3 v, out float length)
    {
        length = Mathf.Sqrt(v.x * v.x + v.z * v.z);
        if (length != 0f)
            v /= length;
        v.y = 0f;
        return v;
    }

    /// <summary>
    /// XY counterpart: the length comes from x and y, and z is cleared. (3,4,9) gives (0.6,0.8,0).
    /// </summary>
    public static Vector3 NormalizeXY(this Vector3 v)
    {
        float length = Mathf.Sqrt(v.x * v.x + v.y * v.y);
        if (length != 0f)
            v /= length;
        v.z = 0f;
        return v;
    }

    public static Vector3 NormalizeXY(this Vector3 v, out float length)
    {
        length = Mathf.Sqrt(v.x * v.x + v.y * v.y);
        if (length != 0f)
            v /= length;
        v.z = 0f;
        return v;
    }

    /// <summary>
    /// GetComponentsInChildren includes this transform itself and skips inactive children by
    /// default. The first match in that order is returned, or null if none matches.
    /// </summary>
    public static Transform FindChildByName(this Transform transform, string name)
    {
        Transform[] allChildren = transform.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            if (child.name == name)
            {
                return child;
            }
        }
        return null;
    }
}//VectorExtensions
