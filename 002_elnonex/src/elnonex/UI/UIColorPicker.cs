/*
 * Every frame, in edit mode too, maps the chosen colorType to a fixed RGB colour, stores it in
 * color and applies it to the target Text and Image where they are set. Since every enum value has
 * a case, color is overwritten each frame, so a value typed into it by hand does not last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    [ExecuteInEditMode]
    public class UIColorPicker : MonoBehaviour
    {
        public enum EUIColors
        {
            White,
            Black,
            Blue,
            Orange,
            Gray,
            LightGray,
            Yellow,
            LightGreen,
            Pink
        }

        public EUIColors colorType;
        public Text targetText;
        public Image targetImage;
        public Color color = Color.white;

        void Update()
        {
            switch (colorType)
            {
                case EUIColors.White:
                    color = Color.white;
                    break;
                case EUIColors.Black:
                    color = Color.black;
                    break;
                case EUIColors.Blue:
                    // Channels are written as 0 to 255 values divided by 255 to get Unity's 0 to 1
                    // range; alpha stays at 1, the three-argument constructor's default.
                    color = new Color(101f / 255.0f, 217f / 255.0f, 255f / 255.0f);
                    break;
                case EUIColors.Orange:
                    color = new Color(255f / 255.0f, 195f / 255.0f, 88f / 255.0f);
                    break;
                case EUIColors.Gray:
                    color = new Color(165f / 255.0f, 165f / 255.0f, 165f / 255.0f);
                    break;
                case EUIColors.LightGray:
                    color = new Color(210f / 255.0f, 210f / 255.0f, 210f / 255.0f);
                    break;
                case EUIColors.Yellow:
                    color = new Color(255f / 255.0f, 247f / 255.0f, 89f / 255.0f);
                    break;
                case EUIColors.LightGreen:
                    color = new Color(63f / 255.0f, 216f
                        / 255.0f, 178f / 255.0f);
                    break;
                case EUIColors.Pink:
                    color = new Color(255f / 255.0f, 144f / 255.0f, 144f / 255.0f);
                    break;
            }
            // Either target may be left empty; only the ones that are set are coloured.
            if (targetText != null)
            {
                targetText.color = color;
            }
            if (targetImage != null)
            {
                targetImage.color = color;
            }
        }
    }
}
