/*
 * Packs share text, subject, link and image into a struct and hands it by reference to a native
 * showSocialSharing function that is linked into the app itself rather than loaded from a separate
 * library.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class NativeShare
{
    public struct SocialSharingStruct
    {
        public string text;
        public string url;
        public string image;
        public string subject;
    }

    /// <summary>
    /// The "__Internal" name makes the runtime resolve this function from code compiled into the
    /// same binary.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void showSocialSharing(ref SocialSharingStruct conf);

    public static void CallSocialShare(string defaultTxt, string subject,  string url, string img)
    {
        SocialSharingStruct conf = new SocialSharingStruct
        {
            text = defaultTxt,
            url = url,
            image = img,
            subject = subject
        };

        // The struct is passed by reference, so the native side receives a pointer to the
        // marshalled fields.
        showSocialSharing(ref conf);
    }
}
