/*
 * Tints the Image on the same GameObject from a small named palette while keeping the Image's own
 * alpha. Because of ExecuteInEditMode, the tint is applied every editor frame while not playing,
 * so a change to the inspector field shows at once. In play mode it is applied only in Start and
 * through SetColorType. GetColor is static and can be used without a component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
	[ExecuteInEditMode]
	public class DefaultImageColor : MonoBehaviour
	{
		public enum ColorType
		{
			White,
			Red,
			Yellow,
			Blue,
			LightBlue,
			Gold,
		}

		public ColorType color = ColorType.White;
		
		void Start()
		{
			UpdateImageColor();
		}

		/// <summary>
		/// In play mode Update does nothing, so assigning the color field directly at runtime has
		/// no effect until SetColorType or a restart.
		/// </summary>
		void Update()
		{
			// Color change is for editor only
			if (!Application.isPlaying)
			{
				UpdateImageColor();
			}
		}

		void UpdateImageColor()
		{
			Image image = GetComponent<Image>();
			
			// With no Image component, nothing happens.
			if (image != null)
			{
				// Passes the current alpha through so a faded Image stays faded.
				image.color = GetColor(color, image.color.a);
			}
		}

		public void SetColorType(ColorType colorType)
		{
			this.color = colorType;
			UpdateImageColor();
		}

		static Color CalcColor(float r, float g, float b)
		{
			// Maps 0–255 channels to Unity's 0–1 range, e.g. 204 → 0.8 and 51 → 0.2.
			return new Color(r / 255f, g / 255f, b / 255f);
		}

		static public Color GetColor(ColorType colorType, float alpha = 1f)
		{
			Color ret = Color.white;

			switch (colorType)
			{
			case ColorType.White:
				ret = Color.white;
				break;
			case ColorType.Red:
				ret = CalcColor(204, 51, 51);
				break;
			case ColorType.Yellow:
				ret = CalcColor(51, 151, 52);
				break;
			case ColorType.Blue:
				ret = CalcColor(63, 111, 160);
				break;
			case ColorType.LightBlue:
				ret = CalcColor(198, 220, 231);
				break;
			case ColorType.Gold:
				ret = CalcColor(254, 191, 26);
				break;
			default:
				ret = Color.white;
				break;
			}

			// The alpha argument replaces the palette alpha, including white's; with the default
			// it is fully opaque.
			ret.a = alpha;

			return ret;
		}
	}
}
