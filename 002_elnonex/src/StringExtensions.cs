using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Security.Cryptography;
using System;

public static class StringExtensions 
{

    /// <summary>
    /// Convert XML encoded strings into plain text
    /// Replaces: &apos; &quot; &gt; &lt; &amp;
    /// </summary>
    /// <param name="s">The string to be operated on</param>
    /// <returns>Modified string</returns>
    public static string UnescapeXML(this string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;
        // Replaces "&amp;" last so "&amp;lt;" becomes "&lt;" rather than "<"; only one level is
        // decoded.
        string returnString = s;
        returnString = returnString.Replace("&apos;", "'");
        returnString = returnString.Replace("&quot;", "\"");
        returnString = returnString.Replace("&gt;", ">");
        returnString = returnString.Replace("&lt;", "<");
        returnString = returnString.Replace("&amp;", "&");
        return returnString;
    }

    /// <summary>
    ///    Determines if the string is uppercase (all characters are uppercase).
    /// </summary>
    /// <param name="value">String to check.</param>
    /// <returns></returns>
    public static bool IsUpper(this string value)
    {
        // Consider string to be uppercase if it has no lowercase letters.
        for (int i = 0; i < value.Length; i++)
        {
            if (char.IsLower(value[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    ///    Determines if the string is lowercase (all characters are lowercase).
    /// </summary>
    /// <param name="value">String to check.</param>
    /// <returns></returns>
    public static bool IsLower(this string value)
    {
        // Consider string to be lowercase if it has no uppercase letters.
        for (int i = 0; i < value.Length; i++)
        {
            if (char.IsUpper(value[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    ///    Determines if the specified text is considereds be base64.
    /// </summary>
    /// <param name="s">The text to check.</param>
    /// <returns>
    ///    <c>true</c> if the specified string is base64; otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>
    ///    This function checks that the length is factorable by four, that there is correct trailing padding
    ///    and that every character before the padding is a valid base64 character.
    /// </remarks>
    public static bool IsBase64String(this string s)
    {
        if (string.IsNullOrEmpty(s))
            return false;

        //A single bad character means the entire piece isn't valid.
        //This is a bit more leniant than the Decode method because
        //that method flips to trailing if it doesn't receive padding in 4 character chunks.
        if ((s.Length % 4) != 0)
            return false;

        var lastIndex = s.Length - 1;

        //Move back from the end until we find something that's not padding
        if (s[lastIndex] == '=')
            lastIndex--;

        if (s[lastIndex] == '=')
            lastIndex--;

        for (var i = 0; i <= lastIndex; i++)
        {
            if (IsInvalid(s[i]))
                return false;
        }

        return true;
    }

    /// <summary>
    ///    Determines if the specified string contains only digits.
    /// </summary>
    /// <param name="s">The string to check.</param>
    /// <returns>
    ///    <c>true</c> if the specified string is only a number; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsNumber(this string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return false;
        }
            
        // char.IsDigit accepts any Unicode decimal digit, not only ASCII 0 to 9, and a sign or
        // point fails.
        for (int i = 0, n = s.Length; i < n; i++)
        {
            if (!char.IsDigit(s[i])) return false;
        }

        return true;
    }

    /// <summary>
    ///    Determines if a character is not allowed within a text encoded as base64.
    /// </summary>
    /// <param name="value">The character to evalulate.</param>
    /// <returns>
    ///    <c>true</c> for if the character is invalid, <c>false</c> if it is valid.
    /// </returns>
    static bool IsInvalid(char value)
    {
        // Allows the standard base64 set A-Z, a-z, 0-9, '+' and '/' only; URL-safe '-' and '_' are
        // rejected.
        var intValue = (int)value;

        //Between 0-9
        if (intValue >= 48 && intValue <= 57)
            return false;

        //Between A-Z
        if (intValue >= 65 && intValue <= 90)
            return false;

        //Between a-z
        if (intValue >= 97 && intValue <= 122)
            return false;

        //Plus sign
        if (intValue == 43)
            return false;

        //Slash
        if (intValue == 47)
            return false;

        return true;
    }
}
