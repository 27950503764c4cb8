/*
 * Static iTween and timer helpers. RotateAdd turns an object by a fixed amount over a duration,
 * linearly and optionally looping. ImageFadeAlpha waits delay seconds on TimerManager, then
 * crossfades an image's alpha.
 */
using UnityEngine;
using ELNONEX.Utils;

namespace ELNONEX.RB.Animation
{
    public class Tween
    {
        public static void RotateAdd(GameObject targetGameObj, Vector3 amount, float duration, bool loop)
        {
            iTween.RotateAdd(targetGameObj, iTween.Hash("amount", amount, "time", duration, "easetype", "linear", "looptype", loop?"loop":"none"));
        }

        public static void ImageFadeAlpha(UnityEngine.UI.Image targetImage, float targetAlpha, float time, float delay)
        {
            if(targetImage != null)
                Services.Get<TimerManager> ().Schedule (delay, (timer) => {
                    targetImage.CrossFadeAlpha(targetAlpha, time, false);
                });
        }
    };
}
