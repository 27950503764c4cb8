// Stands in for LeanTween, the tweening plugin, which can't be had. Its calls start an LTDescr;
// one hidden object's LeanTween component steps every running LTDescr with the frame time.
// A RectTransform moves by its anchoredPosition; alpha fades the Graphic on it.
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
	private static readonly List<LTDescr> s_tweens = new List<LTDescr>();
	private static LeanTween s_runner;

	public static LTDescr moveX(RectTransform rectTransform, float to, float time)
	{
		Vector2 start = rectTransform.anchoredPosition;
		return Add(new LTDescr(time, start.x, to, delegate(float x)
		{
			rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y);
		}));
	}

	public static LTDescr moveY(RectTransform rectTransform, float to, float time)
	{
		Vector2 start = rectTransform.anchoredPosition;
		return Add(new LTDescr(time, start.y, to, delegate(float y)
		{
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
		}));
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform transform = gameObject.transform;
		return Add(new LTDescr(time, transform.localPosition.x, to, delegate(float x)
		{
			Vector3 position = transform.localPosition;
			transform.localPosition = new Vector3(x, position.y, position.z);
		}));
	}

	public static LTDescr alpha(RectTransform rectTransform, float to, float time)
	{
		UnityEngine.UI.Graphic graphic = rectTransform.GetComponent<UnityEngine.UI.Graphic>();
		float from = graphic != null ? graphic.color.a : 1f;
		return Add(new LTDescr(time, from, to, delegate(float a)
		{
			if (graphic != null)
			{
				Color color = graphic.color;
				color.a = a;
				graphic.color = color;
			}
		}));
	}

	private static LTDescr Add(LTDescr tween)
	{
		if (s_runner == null)
		{
			GameObject runnerObject = new GameObject("~LeanTween");
			DontDestroyOnLoad(runnerObject);
			s_runner = runnerObject.AddComponent<LeanTween>();
		}
		s_tweens.Add(tween);
		return tween;
	}

	private void Update()
	{
		foreach (LTDescr tween in s_tweens.ToArray())
		{
			if (tween.Step(Time.deltaTime))
			{
				s_tweens.Remove(tween);
				tween.Complete();
			}
		}
	}
}
