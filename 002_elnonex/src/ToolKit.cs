/*
 * Static Unity helpers: a ground layer mask built once in the static constructor and used by every
 * raycast helper here, path and distance math, screen positions rescaled to a 1536-unit-high
 * canvas, MD5 hex digests, and TimeSpan formatting. The hash functions and two of the time
 * formatters reuse one static StringBuilder, clearing it on entry and returning its contents as a
 * new string. The formatters that write unit names append the static suffix strings after each
 * number. The animation and component helpers act directly on scene objects.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using UnityEngine.AI;
using System.Security.Cryptography;
using UnityEngine;
using System.Collections.Generic;


public static class ToolKit
{

    #region GroundLayerMask

    /// <summary>
    /// Starts with all bits set; the static constructor replaces it before any member of the class
    /// is used.
    /// </summary>
    public static int GroundLayerMask = -1; // Layermask for hittest

    static ToolKit()
    {
        // Each named layer contributes one bit, and the bits are ORed so raycasts hit any of the
        // three layers.
        GroundLayerMask = 1 << LayerMask.NameToLayer("Ground");
        GroundLayerMask |= 1 << LayerMask.NameToLayer("GroundDocks");
        GroundLayerMask |= 1 << LayerMask.NameToLayer("Navigation");
    }

    #endregion

    #region Animation

    public static void ClearAnimations(GameObject obj)
    {
    }

    public static void ClearAllAnimations()
    {
        // Collects the active Animation components in loaded scenes, then stops each one, strips
        // its clips and destroys the component.
        var animations = GameObject.FindObjectsOfType<Animation>();
        RiDebug.Log("Stopping all animations, count: " + animations.Length);
        Animation a = null;
        for (int i = 0; i < animations.Length; i++)
        {
            a = animations[i];
            RiDebug.Log("Stopping animation " + a.name);
            a.Stop();
            // Clips are gathered first and removed afterwards, so the AnimationState enumeration
            // is not changed while it runs.
            List<AnimationClip> clips = new List<AnimationClip>();
            foreach (AnimationState state in a)
            {
                if (state.clip != null)
                {
                    clips.Add(state.clip);
                }
            }

            for (int c = 0; c < clips.Count; c++)
            {
                RiDebug.Log("Removing clip " + clips[c].name);
                a.RemoveClip(clips[c]);
            }
            // Removes the Animation component at once; its GameObject stays.
            GameObject.DestroyImmediate(a);
        }
    }

    #endregion

    #region Static Functions

    #region Raycast and Physics

    /// <summary>
    /// Takes the Y component of the cross product of (a-b) and (point-b) in the XZ plane, and only
    /// a strictly positive value returns true. Points on the line therefore return false. Example:
    /// a=(0,0,1), b at the origin and point=(-1,0,0) give 0*0 - 1*(-1) = 1, which returns true.
    /// </summary>
    public static bool IsPointOnRightSide(Vector3 a, Vector3 b, Vector3 point)
    {
        Vector3 ab = a - b;
        Vector3 ap = point - b;
        float xpa = ab.x * ap.z - ab.z * ap.x;
        if (xpa > 0)
            return true;
        return false;
    }


    /// <summary>
    /// Sums the straight-line distances between consecutive corners; corners (0,0,0), (3,0,4) and
    /// (3,0,10) give 5 + 6 = 11. Null paths and paths with fewer than two corners return positive
    /// infinity, so they compare as longer than any real path.
    /// </summary>
    public static float GetPathLength(NavMeshPath path)
    {
        if (path == null)
            return float.PositiveInfinity;
        Vector3[] corners = path.corners;
        if (corners == null || corners.Length < 2)
            return float.PositiveInfinity;
        float pathLength = 0f;
        int i = 1;
        Vector3 prevPoint = corners[0];
        for (; i < corners.Length; ++i)
        {
            Vector3 nextPoint = corners[i];
            pathLength += Vector3.Distance(prevPoint, nextPoint);
            prevPoint = nextPoint;
        }
        return pathLength;
    }


    public static bool DropToGround(ref Vector3 point, float maxDist = 100, float epsilon = 0.025f)
    {
        RaycastHit hitInfo;
        // The ray starts maxDist above the point, so ground up to that height above it is still
        // found. The cast itself has no length limit.
        Ray ray = new Ray(point + Vector3.up * maxDist, Vector3.down);
        if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, GroundLayerMask))
        {
            // Only y changes, and epsilon lifts the point just above the hit surface. On a miss
            // the point is left untouched and false is returned.
            point.y = hitInfo.point.y + epsilon;
            return true;
        }
        return false;
    }

    #endregion
    #region String

    /// <summary>
    /// Parses key into the enum T without regard to case. result is written only on success. A
    /// non-enum T, a null or empty key, or an unparseable key all return false; the first two also
    /// log a warning.
    /// </summary>
    public static bool TryParseEnum<T>(ref T result, string key) where T : struct, IConvertible
    {
        Type type = typeof(T);
        if (!type.IsEnum)
        {
            RiDebug.LogWarning("T must be enumerated type");
            return false;
        }
        else if (string.IsNullOrEmpty(key))
        {
            RiDebug.LogWarning("key can not be null or empty");
            return false;
        }
        try
        {
            result = (T)Enum.Parse(type, key, true);
            return true;
        }
        catch
        {
        }

        return false;
    }

    #endregion


    // Math function are here

    public static void Clamp01(ref float value)
    {
        // Clamps the value in place to [0,1]. NaN fails both tests and is left as it is.
        if (value < 0f) value = 0f;
        else if (value > 1f) value = 1f;
    }

    /// <summary>
    /// Ignores y. The squared form skips the square root, which is enough for comparing distances.
    /// </summary>
    public static float SqrDistance2D(Vector3 point1, Vector3 point2)
    {
        float dx = point1.x - point2.x;
        float dz = point1.z - point2.z;
        return dx * dx + dz * dz;
    }

    /// <summary>
    /// The same horizontal distance with the square root applied; (0,5,0) to (3,0,4) gives 5.
    /// </summary>
    public static float Distance2D(Vector3 point1, Vector3 point2)
    {
        float x = Mathf.Abs(point1.x - point2.x);
        float z = Mathf.Abs(point1.z - point2.z);
        return Mathf.Sqrt(x * x + z * z);
    }

    /// <summary>
    /// Appends the day, hour, minute and second counts, each followed by its suffix string. Hours
    /// appear when days or hours are non-zero, minutes when minutes or hours are non-zero, and
    /// seconds always. For 1 day 0 h 0 min 7 s it writes days, a zero hour count and seconds, and
    /// skips minutes. The caller's builder is only appended to, never cleared.
    /// </summary>
    public static void TimeLeftToString(TimeSpan timeLeft, ref StringBuilder sb)
    {
        if (timeLeft.Days > 0)
        {
            sb.AppendNumber(timeLeft.Days);
            sb.Append(days);
        }
        if (timeLeft.Hours > 0 || timeLeft.Days > 0)
        {
            sb.AppendNumber(timeLeft.Hours);
            sb.Append(hours);
        }
        if (timeLeft.Minutes > 0 || timeLeft.Hours > 0)
        {
            sb.AppendNumber(timeLeft.Minutes);
            sb.Append(minutes);
        }
        sb.AppendNumber(timeLeft.Seconds);
        sb.Append(seconds);
    }

    #region Position Related Tools

    public enum ProportionScale
    {
        Horizontal,
        Vertical,
        Automatic
    }

    /// <summary>
    /// Converts a world point to pixels, moves the origin to the screen centre and scales so the
    /// screen height spans 1536 units. On a 1024x768 screen the bottom-left pixel maps to
    /// (-1024,-768). z keeps the unscaled depth from WorldToScreenPoint. Without a main camera it
    /// returns zero.
    /// </summary>
    public static Vector3 GetPositionOnScreen(Vector3 worldPosition)
    {
        Camera cam = Camera.main;
        if (!cam)
        {
            return Vector3.zero;
        }
        Vector3 pos = cam.WorldToScreenPoint(worldPosition);
        float proportion = 1536f / Screen.height;
        pos.x -= Screen.width * 0.5f;
        pos.y -= Screen.height * 0.5f;
        pos.x *= proportion;
        pos.y *= proportion;
        return pos;
    }

    public static bool GetPositionOnScreenClamped(Vector3 worldPosition, out Vector3 screenPosition)
    {
        // The clamped variant with no margins, which uses the camera's pixel rectangle itself.
        return GetPositionOnScreenClamped(worldPosition, out screenPosition, Vector4.zero);
    }

    /// <summary>
    /// offset.x and offset.y are the lower bounds for x and y. offset.z and offset.w are added to
    /// the camera's pixel width and height to form the upper bounds. A point outside that rectangle
    /// is clamped into it with z set to 0, and the method returns true.
    /// </summary>
    public static bool GetPositionOnScreenClamped(Vector3 worldPosition, out Vector3 screenPosition, Vector4 offset)
    {
        Camera cam = Camera.main;
        if (!cam)
        {
            screenPosition = Vector3.zero;
            return false;
        }
        Vector3 pos = cam.WorldToScreenPoint(worldPosition);
        bool bClamped = false;
        if (pos.x < offset.x || pos.y < offset.y || pos.x > cam.pixelWidth + offset.z || pos.y > cam.pixelHeight + offset.w)
        {
            pos = new Vector3(Mathf.Clamp(pos.x, offset.x, cam.pixelWidth + offset.z), Mathf.Clamp(pos.y, offset.y, cam.pixelHeight + offset.w), 0);
            bClamped = true;
        }

        // The centring and 1536-unit scaling match GetPositionOnScreen, but they use the camera's
        // pixel size instead of the screen's.
        float proportion = 1536f / cam.pixelHeight;
        Vector2 screenSize = new Vector2(cam.pixelWidth * 0.5f, cam.pixelHeight * 0.5f);
        pos.x -= screenSize.x;
        pos.y -= screenSize.y;
        pos.x *= proportion;
        pos.y *= proportion;
        screenPosition = pos;
        return bClamped;
    }

    /// <summary>
    /// Returns the pixel coordinates of the camera viewport centre, or zero when there is no main
    /// camera.
    /// </summary>
    public static Vector3 CenterOfScreen()
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return Vector3.zero;
        }
        return new Vector3(cam.pixelWidth * 0.5f, cam.pixelHeight * 0.5f, 0f);
    }

    /// <summary>
    /// Casts through the viewport centre onto the ground layers. It returns zero both when there is
    /// no main camera and when nothing is hit.
    /// </summary>
    public static Vector3 TraceGroundCenterOfScreen()
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return Vector3.zero;
        }
        RaycastHit hitInfo;
        Ray ray = cam.ViewportPointToRay(new Vector3(0.5f, 0.5f));
        if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, GroundLayerMask))
        {
            return hitInfo.point;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// The ray has unlimited length and is limited to the ground layers. hitInfo is meaningful only
    /// when true is returned.
    /// </summary>
    public static bool TraceGround(Ray ray, out RaycastHit hitInfo)
    {
        return Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, GroundLayerMask);
    }
    #endregion

    #region Begin Tools

    /// <summary>
    /// Adds a DontDestroy component at most once per object. A null object is ignored, and an
    /// object that already has one gets an error log instead of a second component.
    /// </summary>
    public static void DontDestroyOnLoad(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        else if (obj.GetComponent<DontDestroy>())
        {
            RiDebug.LogError("Object already has DontDestroyOnLoad component", obj);
            return;
        }
        obj.AddComponent<DontDestroy>();
    }

    #endregion

    #region Hash functions

    /// <summary>
    /// Shared by the hash functions and time formatters; each of them clears it before writing, and
    /// ToString returns a new string.
    /// </summary>
    private static StringBuilder sBuilder;

    [Obfuscation(Feature = "inline", Exclude = false)]
    public static string Md5Sum(string strToEncrypt)
    {
        // Hashes the UTF-8 bytes of the string. Each of the 16 digest bytes becomes two lowercase
        // hex digits, 32 characters in all, so the final PadLeft leaves the result unchanged.
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        if (sBuilder == null)
        {
            sBuilder = new StringBuilder(32);
        }
        sBuilder.Length = 0;
        // Convert the hash bytes to a string (base 16)
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Convert.ToString in base 16 drops the leading zero, and PadLeft puts it back: 0x0A
            // becomes "a", then "0a".
            sBuilder.Append(Convert.ToString(hashBytes[i], 16).PadLeft(2, '0'));
        }

        return sBuilder.ToString().PadLeft(32, '0');
    }

    [Obfuscation(Feature = "inline", Exclude = false)]
    public static string Md5FromFile(string fileName)
    {
        // Streams the whole file through MD5. Any exception, such as a missing or unreadable file,
        // leads to the null return below instead of propagating.
        try
        {
            if (sBuilder == null)
            {
                sBuilder = new StringBuilder(32);
            }
            sBuilder.Length = 0;
            using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    var retVal = md5.ComputeHash(file);
                    for (int i = 0; i < retVal.Length; i++)
                    {
                        // The "x2" format writes two lowercase hex digits per byte, the same
                        // digest text as Md5Sum.
                        sBuilder.Append(retVal[i].ToString("x2"));
                    }
                }
            }
            return sBuilder.ToString();
        }
        catch
        {
        }
        return null;
    }

    [Obfuscation(Feature = "inline", Exclude = false)]
    public static string Md5FromBytes(byte[] bytes)
    {
        // Same hex output as the file variant; a failure while hashing returns null.
        try
        {
            if (sBuilder == null)
            {
                sBuilder = new StringBuilder(32);
            }
            sBuilder.Length = 0;
            using (var md5 = new MD5CryptoServiceProvider())
            {
                var retVal = md5.ComputeHash(bytes);
                for (int i = 0; i < retVal.Length; i++)
                {
                    sBuilder.Append(retVal[i].ToString("x2"));
                }
            }
            return sBuilder.ToString();
        }
        catch
        {
        }
        return null;
    }

    public static string GetIdfa()
    {
        string idfa = "asdf";
        return idfa;
    }

    [Obfuscation(Feature = "inline", Exclude = false)]
    public static string Md5FromFile(string fileName, int sizeFromStart, int sizeFromEnd = 0)
    {
        if (sBuilder == null)
        {
            sBuilder = new StringBuilder(32);
        }
        sBuilder.Length = 0;
        using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                byte[] retVal;
                // If the file is shorter than the two slices together, the whole file is hashed.
                // Otherwise only the first sizeFromStart bytes, followed by the last sizeFromEnd
                // bytes, are hashed. For a 1000-byte file with 64 and 32, bytes 0–63 and 968–999
                // fill a 96-byte buffer. Unlike the other file variant, exceptions here reach the
                // caller.
                if ((int)file.Length < sizeFromStart + sizeFromEnd)
                {
                    retVal = md5.ComputeHash(file);
                }
                else
                {
                    var bytes = new byte[sizeFromStart + sizeFromEnd];
                    if (sizeFromStart > 0)
                    {
                        file.Read(bytes, 0, sizeFromStart);
                    }
                    if (sizeFromEnd > 0)
                    {
                        // Seeking back from the end of the file places the tail bytes directly
                        // after the head bytes in the buffer.
                        file.Seek(-sizeFromEnd, SeekOrigin.End);
                        file.Read(bytes, sizeFromStart, sizeFromEnd);
                    }
                    retVal = md5.ComputeHash(bytes);
                }

                for (int i = 0; i < retVal.Length; i++)
                {
                    sBuilder.Append(retVal[i].ToString("x2"));
                }
            }
        }
        return sBuilder.ToString();
    }

    #endregion // Hash Functions

    #region Time format

    public static string GetTimeAsStringDDHHMMSS(TimeSpan timeLeft)
    {
        // Each field is padded to at least two digits; larger counts such as 123 days print in
        // full.
        return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", timeLeft.Days, timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
    }

    /// <summary>
    /// Shows at most two units: days with any non-zero hours; hours with any non-zero minutes;
    /// minutes alone from 10 upward, or minutes plus seconds below 10; seconds; or otherwise a zero
    /// count. For example, 7 min 5 s writes 7, the minutes suffix, 5 and the seconds suffix. Zero
    /// and negative spans fall through to "0" followed by the seconds suffix, since 0 + seconds
    /// concatenates.
    /// </summary>
    public static string GetTimeAsString(TimeSpan timeLeft)
    {
        if (sBuilder == null)
        {
            sBuilder = new StringBuilder(32);
        }
        if (sBuilder != null)
        {
            sBuilder.Length = 0;
            if (timeLeft.Days > 0)
            {
                sBuilder.AppendNumber(timeLeft.Days);
                sBuilder.Append(days);
                if (timeLeft.Hours > 0)
                {
                    sBuilder.AppendNumber(timeLeft.Hours);
                    sBuilder.Append(hours);
                }
            }
            else if (timeLeft.Hours > 0)
            {
                sBuilder.AppendNumber(timeLeft.Hours);
                sBuilder.Append(hours);
                if (timeLeft.Minutes > 0)
                {
                    sBuilder.AppendNumber(timeLeft.Minutes);
                    sBuilder.Append(minutes);
                }
            }
            else if (timeLeft.Minutes > 0)
            {
                if (timeLeft.Minutes >= 10)
                {
                    sBuilder.AppendNumber(timeLeft.Minutes);
                    sBuilder.Append(minutes);
                }
                else
                {
                    sBuilder.AppendNumber(timeLeft.Minutes);
                    sBuilder.Append(minutes);
                    sBuilder.AppendNumber(timeLeft.Seconds);
                    sBuilder.Append(seconds);
                }
            }
            else if (timeLeft.Seconds > 0)
            {
                sBuilder.AppendNumber(timeLeft.Seconds);
                sBuilder.Append(seconds);
            }
            else
            {
                // < 1 sec
                sBuilder.Append(0 + seconds);
            }
            return sBuilder.ToString();
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Unit suffixes that the time formatters append after each number. They start empty, and while
    /// empty the numbers are written with no unit.
    /// </summary>
    static string seconds = string.Empty;
    static string minutes = string.Empty;
    static string hours = string.Empty;
    static string days = string.Empty;
    static string daysLong = string.Empty;
    static string hoursLong = string.Empty;
    static string minutesLong = string.Empty;
    static string secondsLong = string.Empty;

    /// <summary>
    /// Keeps only the largest non-zero unit and drops the rest, so 2 h 59 min gives 2 and the hours
    /// suffix. With bDaysAsHours, days fold into hours: 2 d 5 h gives 53.
    /// </summary>
    public static string GetTimeAsShortString(TimeSpan timeLeft, bool bDaysAsHours = false)
    {
        string retVal;
        if (timeLeft.Days > 0 && !bDaysAsHours)
        {
            retVal = timeLeft.Days + days;
        }
        else if (timeLeft.Days > 0 && bDaysAsHours)
        {
            retVal = (timeLeft.Days * 24 + timeLeft.Hours) + hours;
        }
        else if (timeLeft.Hours > 0)
        {
            retVal = timeLeft.Hours + hours;
        }
        else if (timeLeft.Minutes > 0)
        {
            retVal = timeLeft.Minutes + minutes;
        }
        else
        {
            retVal = timeLeft.Seconds + seconds;
        }
        return retVal;
    }

    /// <summary>
    /// Same choice of unit as GetTimeAsShortString, but it appends the long suffix strings.
    /// </summary>
    public static string GetTimeAsShortStringLongNames(TimeSpan timeLeft, bool bDaysAsHours = false)
    {
        string retVal;
        if (timeLeft.Days > 0 && !bDaysAsHours)
        {
            retVal = timeLeft.Days + daysLong;
        }
        else if (timeLeft.Days > 0 && bDaysAsHours)
        {
            retVal = (timeLeft.Days * 24 + timeLeft.Hours) + hoursLong;
        }
        else if (timeLeft.Hours > 0)
        {
            retVal = timeLeft.Hours + hoursLong;
        }
        else if (timeLeft.Minutes > 0)
        {
            retVal = timeLeft.Minutes + minutesLong;
        }
        else
        {
            retVal = timeLeft.Seconds + secondsLong;
        }
        return retVal;
    }

    /// <summary>
    /// Rounds up below one day by showing the largest unit's count plus one; 2 h 10 min gives 3 and
    /// the hours suffix. A span with only seconds shows 1 minute. Spans of a day or more show total
    /// hours without the extra one. Zero and negative spans return an empty string.
    /// </summary>
    public static string GetTimeAsStringHoursMinutesOnly(TimeSpan timeLeft)
    {
        if (sBuilder == null)
        {
            sBuilder = new StringBuilder(32);
        }
        if (sBuilder != null)
        {
            sBuilder.Length = 0;
            if (timeLeft.Days > 0)
            {
                sBuilder.Append((timeLeft.Days * 24 + timeLeft.Hours));
                sBuilder.Append(hours);
            }
            else if (timeLeft.Hours > 0)
            {
                sBuilder.Append((timeLeft.Hours + 1));
                sBuilder.Append(hours);
            }
            else if (timeLeft.Minutes > 0)
            {
                sBuilder.Append((timeLeft.Minutes + 1));
                sBuilder.Append(minutes);
            }
            else if (timeLeft.Seconds > 0)
            {
                sBuilder.Append((1));
                sBuilder.Append(minutes);
            }
            else
            {
                return string.Empty;
            }
            return sBuilder.ToString();
        }
        else
        {
            return string.Empty;
        }
    }

    #endregion

    /// <summary>
    /// Measures the distance from the point to the nearest point of the segment, not of the
    /// infinite line through it.
    /// </summary>
    public static float DistancePointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
    {
        return Vector3.Magnitude(ProjectPointLine(point, lineStart, lineEnd) - point);
    }

    // http://forum.unity3d.com/threads/68294-How-i-can-get-nearest-point-on-the-line/page3
    public static Vector3 ProjectPointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
    {
        // Projects the point onto the segment's direction and clamps the distance along it to [0,
        // length]. For point (2,5,0) and segment (0,0,0)-(10,0,0) the result is (2,0,0), so
        // DistancePointLine gives 5. A point at x = -3 clamps to lineStart.
        Vector3 fromStart = point - lineStart;
        Vector3 toEnd = lineEnd - lineStart;
        float segmentLength = toEnd.magnitude;
        Vector3 fromStartNormalized = toEnd;
        // Very short segments keep the raw vector. The clamp to [0, length] then keeps the result
        // at lineStart, or within that tiny length of it.
        if (segmentLength > 0.000001f)
            fromStartNormalized /= segmentLength;

        float dotProduct = Mathf.Clamp(Vector3.Dot(fromStartNormalized, fromStart), 0f, segmentLength);
        return lineStart + (fromStartNormalized * dotProduct);
    }

    /// <summary>
    /// Checks for the space character only, so tabs or newlines return false. An empty string
    /// returns true.
    /// </summary>
    public static bool ConsistsOfWhiteSpace(string s)
    {
        for (int i = 0; i < s.Length; ++i)
        {
            if (s[i] != ' ')
                return false;
        }
        return true;
    }//ConsistsOfWhiteSpace

    #endregion //Static Functions
}
