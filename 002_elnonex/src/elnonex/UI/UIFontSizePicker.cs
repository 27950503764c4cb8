/*
 * Keeps the font size of the Text on the same GameObject matched to a size step, applied again
 * every frame in edit mode and play mode. The Text is fetched lazily and cached by the targetText
 * property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    [ExecuteInEditMode]
    public class UIFontSizePicker : MonoBehaviour
    {
        public enum EFontSize
        {
            XXSmall,
            XSmall,
            Small,
            Medium,
            Large,
            XLarge,
            XXLarge,
        }

        protected Text _targetText;

        public EFontSize fontSize = EFontSize.Medium;

        protected Text targetText
        {
            get
            {
                // The lookup is repeated while no Text is cached, so a Text added later is picked
                // up.
                if (_targetText == null)
                {
                    _targetText = gameObject.GetComponent<Text>();
                }
                return _targetText;
            }
        }

        void Update()
        {
            if (targetText != null)
            {
                targetText.fontSize = GetFontSizeInPixel(fontSize);
            }
        }

        int GetFontSizeInPixel(EFontSize fontSize)
        {
            // The default of 20 only applies to values outside the enum; the steps run from 30 to
            // 90 in tens, e.g. Medium gives 60.
            int iPixel = 20;
            switch (fontSize)
            {
                case EFontSize.XXSmall:
                    iPixel = 30;
                    break;
                case EFontSize.XSmall:
                    iPixel = 40;
                    break;
                case EFontSize.Small:
                    iPixel = 50;
                    break;
                case EFontSize.Medium:
                    iPixel = 60;
                    break;
                case EFontSize.Large:
                    iPixel = 70;
                    break;
                case EFontSize.XLarge:
                    iPixel = 80;
                    break;
                case EFontSize.XXLarge:
                    iPixel = 90;
                    break;
            }
            return iPixel;
        }
    }
}
