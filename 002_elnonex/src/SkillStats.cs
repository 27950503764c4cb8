/*
 * Shows one stat as a name, a total value and a row of bar images. The bar is split into base,
 * bonus and empty segments according to where the base and base plus bonus fall between min and
 * max.
 */
using UnityEngine;
using UnityEngine.UI;
public class SkillStats : MonoBehaviour {

	[SerializeField] Text m_skillName;
	[SerializeField] Text m_totalValue;
	[SerializeField] Image[] m_valueImage;
	[SerializeField] Sprite m_EmptyGraph;
	[SerializeField] Sprite m_WhiteGraph;
	[SerializeField] Sprite m_GreenGraph;

	public void SetData(string skillName, float baseValue, float addValue, float min, float max)
	{
		m_skillName.text = skillName;
		m_totalValue.text = (baseValue+addValue).ToString();
		// Both values are mapped onto the min..max range and then rounded to tenths, so the counts
		// are out of 10 segments. With min 0, max 100, base 42 and bonus 10, baseCount is 4 and
		// totalCount is 5: images 0-3 are white, image 4 is green and the rest are empty.
		float baseRatio =  (baseValue - min) / (max - min);
		float totalRatio = (baseValue + addValue - min) / (max - min);
		int baseCount = (int)Mathf.Round (baseRatio * 10);
		int totalCount = (int)Mathf.Round (totalRatio * 10);
		for (int i = 0; i < m_valueImage.Length; i++) 
		{
			// When a positive bonus is too small to change the rounded count, such as base 42 and
			// bonus 2 (both counts 4), the image at that count is still drawn green, so any bonus
			// is visible.
			if(i < baseCount)
				m_valueImage[i].sprite = m_WhiteGraph;
			else if(i < totalCount)
				m_valueImage[i].sprite = m_GreenGraph;
            else if(totalCount == baseCount && i == totalCount && addValue > 0)
                m_valueImage[i].sprite = m_GreenGraph;
			else m_valueImage[i].sprite = m_EmptyGraph;
		}
	}
}
