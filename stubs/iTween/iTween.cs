// Stands in for iTween, the tweening script the game carries as a plugin and which can't be had.
// Each call adds one iTween component to the target; its Update advances with the frame time
// (or the unscaled time when "ignoretimescale" is set), eases the value, applies it, and at the end
// calls "oncomplete". Callbacks named by string go through GameObject.SendMessage on the
// "...target" object (the tweened object by default); delegates are invoked directly.
// Argument keys are read without regard to case.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// This stub has eleven of iTween's ease types, while the library also has others such as
	/// easeInQuad, spring, bounce and punch. A string naming one of those fails to parse in GetEnum
	/// and falls back to easeOutExpo.
	/// </summary>
	public enum EaseType
	{
		easeOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInQuint,
		easeOutQuint,
		easeOutSine,
		easeInOutSine,
		easeOutExpo,
		easeInOutExpo,
		easeInOutCirc,
		linear,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	private enum Kind
	{
		Move,
		Rotate,
		RotateAdd,
		Scale,
		Shake,
		Value,
		Color,
	}

	private const float DEFAULT_TIME = 1f;
	private const EaseType DEFAULT_EASE = EaseType.easeOutExpo;

	private static readonly List<iTween> s_tweens = new List<iTween>();

	private Kind m_kind;
	private Dictionary<string, object> m_args;
	private string m_name;
	private float m_time;
	private float m_delay;
	private EaseType m_easeType;
	private LoopType m_loopType;
	private bool m_isLocal;
	private bool m_ignoreTimeScale;

	private bool m_started;
	private bool m_reverse;
	private float m_elapsed;
	private object m_from;
	private object m_to;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Rotate, args);
	}

	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Launch(target, Kind.RotateAdd, args);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Scale, args);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	/// <summary>
	/// Sets the scale at once to the given one and tweens back to the scale the object had.
	/// </summary>
	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		Vector3 original = target.transform.localScale;
		target.transform.localScale = scale;
		ScaleTo(target, Hash("scale", original, "time", time));
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Shake, args);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Value, args);
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Color, args);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.Dispose();
		}
	}

	public static void Stop(GameObject target, bool includeChildren)
	{
		Stop(target);
		if (includeChildren)
		{
			foreach (Transform child in target.transform)
			{
				Stop(child.gameObject, true);
			}
		}
	}

	public static void StopByName(string name)
	{
		foreach (iTween tween in s_tweens.ToArray())
		{
			if (tween.m_name == name)
			{
				tween.Dispose();
			}
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween.m_name == name)
			{
				tween.Dispose();
			}
		}
	}

	private static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		Dictionary<string, object> cleanArgs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry entry in args)
		{
			object value = entry.Value;
			if (value is int || value is double || value is long)
			{
				value = Convert.ToSingle(value);
			}
			cleanArgs[entry.Key.ToString()] = value;
		}

		// A new move, rotation, scale, shake or colour tween takes over from the one of its kind
		// already running on the object; value tweens run side by side.
		if (kind != Kind.Value)
		{
			foreach (iTween running in target.GetComponents<iTween>())
			{
				if (running.m_kind == kind)
				{
					running.Dispose();
				}
			}
		}

		iTween tween = target.AddComponent<iTween>();
		tween.m_kind = kind;
		tween.m_args = cleanArgs;
		tween.m_name = tween.GetArg<string>("name", null);
		tween.m_time = tween.GetFloat("time", DEFAULT_TIME);
		tween.m_delay = tween.GetFloat("delay", 0f);
		tween.m_easeType = tween.GetEnum("easetype", DEFAULT_EASE);
		tween.m_loopType = tween.GetEnum("looptype", LoopType.none);
		tween.m_isLocal = tween.GetArg("islocal", false);
		tween.m_ignoreTimeScale = tween.GetArg("ignoretimescale", false);
		s_tweens.Add(tween);
	}

	private void Update()
	{
		if (m_args == null)
		{
			return;
		}
		float deltaTime = m_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!m_started)
		{
			m_delay -= deltaTime;
			if (m_delay > 0f)
			{
				return;
			}
			m_started = true;
			// No "onstart" callback is made when the delay runs out, unlike iTween, which calls it
			// as the tween begins.
			Begin();
			Apply(0f);
			return;
		}

		m_elapsed += deltaTime;
		if (m_elapsed < m_time)
		{
			Apply(m_elapsed / m_time);
			return;
		}

		switch (m_loopType)
		{
			case LoopType.loop:
				Apply(1f);
				m_elapsed -= m_time;
				break;
			case LoopType.pingPong:
				Apply(1f);
				m_reverse = !m_reverse;
				m_elapsed -= m_time;
				break;
			default:
				Apply(1f);
				// This stub never reads "oncompleteparams", so a callback named by string gets no
				// argument, whereas iTween sends that value with the message. "onupdateparams" is
				// ignored the same way.
				Callback("oncomplete", null);
				if (m_args != null)
				{
					Dispose();
				}
				break;
		}
	}

	private void OnDestroy()
	{
		s_tweens.Remove(this);
	}

	/// <summary>
	/// Reads the start and end values when the delay is over.
	/// </summary>
	private void Begin()
	{
		Transform t = transform;
		switch (m_kind)
		{
			case Kind.Move:
				m_from = m_isLocal ? t.localPosition : t.position;
				// Only a straight move to "position" is made here: "path", "orienttopath" and
				// "looktarget" are ignored, unlike iTween's MoveTo, which follows a path and turns
				// the object when these are given.
				m_to = GetVector("position", (Vector3)m_from);
				break;
			case Kind.Rotate:
				m_from = m_isLocal ? t.localEulerAngles : t.eulerAngles;
				m_to = ShortestAngles((Vector3)m_from, GetVector("rotation", (Vector3)m_from));
				break;
			case Kind.RotateAdd:
				m_from = m_isLocal ? t.localEulerAngles : t.eulerAngles;
				m_to = (Vector3)m_from + GetVector("amount", Vector3.zero);
				break;
			case Kind.Scale:
				m_from = t.localScale;
				m_to = GetVector("scale", (Vector3)m_from);
				break;
			case Kind.Shake:
				m_from = m_isLocal ? t.localPosition : t.position;
				m_to = GetVector("amount", Vector3.zero);
				break;
			case Kind.Value:
				m_from = GetArg<object>("from", 0f);
				m_to = GetArg<object>("to", 0f);
				break;
			case Kind.Color:
				Color current = CurrentColor();
				m_from = current;
				Color target = GetArg("color", current);
				target.r = GetFloat("r", target.r);
				target.g = GetFloat("g", target.g);
				target.b = GetFloat("b", target.b);
				target.a = GetFloat("a", target.a);
				m_to = target;
				break;
		}

		// "speed" gives the time from the distance to cover, in units a second.
		if (m_args.ContainsKey("speed") && m_from is Vector3 && m_to is Vector3)
		{
			float speed = GetFloat("speed", 0f);
			if (speed > 0f)
			{
				m_time = Vector3.Distance((Vector3)m_from, (Vector3)m_to) / speed;
			}
		}
		if (m_time <= 0f)
		{
			m_time = 0.0001f;
		}
	}

	private void Apply(float percentage)
	{
		float eased = Ease(m_easeType, m_reverse ? 1f - percentage : percentage);
		Transform t = transform;
		switch (m_kind)
		{
			case Kind.Move:
				SetPosition(t, LerpVector((Vector3)m_from, (Vector3)m_to, eased));
				break;
			case Kind.Rotate:
			case Kind.RotateAdd:
				if (m_isLocal)
				{
					t.localEulerAngles = LerpVector((Vector3)m_from, (Vector3)m_to, eased);
				}
				else
				{
					t.eulerAngles = LerpVector((Vector3)m_from, (Vector3)m_to, eased);
				}
				break;
			case Kind.Scale:
				t.localScale = LerpVector((Vector3)m_from, (Vector3)m_to, eased);
				break;
			case Kind.Shake:
				Vector3 amount = (Vector3)m_to * (1f - percentage);
				Vector3 offset = percentage >= 1f ? Vector3.zero : new Vector3(
					UnityEngine.Random.Range(-amount.x, amount.x),
					UnityEngine.Random.Range(-amount.y, amount.y),
					UnityEngine.Random.Range(-amount.z, amount.z));
				SetPosition(t, (Vector3)m_from + offset);
				break;
			case Kind.Value:
				Callback("onupdate", LerpValue(m_from, m_to, eased));
				return;
			case Kind.Color:
				SetColor(LerpColor((Color)m_from, (Color)m_to, eased));
				break;
		}
		Callback("onupdate", null);
	}

	private void SetPosition(Transform t, Vector3 position)
	{
		if (m_isLocal)
		{
			t.localPosition = position;
		}
		else
		{
			t.position = position;
		}
	}

	private Color CurrentColor()
	{
		UnityEngine.UI.Graphic graphic = GetComponent<UnityEngine.UI.Graphic>();
		if (graphic != null)
		{
			return graphic.color;
		}
		Renderer renderer = GetComponent<Renderer>();
		if (renderer != null && renderer.material != null)
		{
			return renderer.material.color;
		}
		return Color.white;
	}

	private void SetColor(Color color)
	{
		// "includechildren" is not read, so child graphics and renderers are always recoloured,
		// whereas iTween's ColorTo leaves children alone when that argument is false.
		foreach (UnityEngine.UI.Graphic graphic in GetComponentsInChildren<UnityEngine.UI.Graphic>())
		{
			graphic.color = color;
		}
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			if (renderer.material != null)
			{
				renderer.material.color = color;
			}
		}
	}

	/// <summary>
	/// Calls the callback stored under key: a method name sent to the "...target" object (this
	/// object by default), or a delegate invoked with the value when it takes one.
	/// </summary>
	private void Callback(string key, object value)
	{
		object callback;
		if (m_args == null || !m_args.TryGetValue(key, out callback) || callback == null)
		{
			return;
		}
		if (callback is string)
		{
			GameObject target = GetArg<GameObject>(key + "target", null) ?? gameObject;
			if (value == null)
			{
				target.SendMessage((string)callback, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				target.SendMessage((string)callback, ValueFor(target, (string)callback, value), SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (callback is Delegate)
		{
			Delegate method = (Delegate)callback;
			if (method.Method.GetParameters().Length == 0)
			{
				method.DynamicInvoke();
			}
			else
			{
				method.DynamicInvoke(value);
			}
		}
	}

	/// <summary>
	/// A number tweened for a receiver that takes whole numbers is handed rounded, as an int.
	/// </summary>
	private static object ValueFor(GameObject target, string method, object value)
	{
		if (!(value is float))
		{
			return value;
		}
		foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
		{
			foreach (System.Reflection.MethodInfo handler in script.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
			{
				if (handler.Name == method && handler.GetParameters().Length == 1 && handler.GetParameters()[0].ParameterType == typeof(int))
				{
					return Mathf.RoundToInt((float)value);
				}
			}
		}
		return value;
	}

	/// <summary>
	/// Takes this tween off its object: it stops at once, without its oncomplete.
	/// </summary>
	private void Dispose()
	{
		m_args = null;
		s_tweens.Remove(this);
		Destroy(this);
	}

	private T GetArg<T>(string key, T fallback)
	{
		object value;
		if (m_args.TryGetValue(key, out value) && value is T)
		{
			return (T)value;
		}
		return fallback;
	}

	private float GetFloat(string key, float fallback)
	{
		object value;
		if (m_args.TryGetValue(key, out value) && value != null && !(value is string))
		{
			return Convert.ToSingle(value);
		}
		return fallback;
	}

	private TEnum GetEnum<TEnum>(string key, TEnum fallback) where TEnum : struct
	{
		object value;
		if (!m_args.TryGetValue(key, out value) || value == null)
		{
			return fallback;
		}
		if (value is TEnum)
		{
			return (TEnum)value;
		}
		TEnum parsed;
		return Enum.TryParse(value.ToString(), true, out parsed) ? parsed : fallback;
	}

	/// <summary>
	/// Reads a vector given whole under key (a Vector3 or a Transform's matching value), else
	/// the "x", "y" and "z" keys over the fallback.
	/// </summary>
	private Vector3 GetVector(string key, Vector3 fallback)
	{
		object value;
		if (m_args.TryGetValue(key, out value))
		{
			if (value is Vector3)
			{
				return (Vector3)value;
			}
			if (value is Transform)
			{
				Transform other = (Transform)value;
				switch (m_kind)
				{
					case Kind.Rotate:
						return m_isLocal ? other.localEulerAngles : other.eulerAngles;
					case Kind.Scale:
						return other.localScale;
					default:
						return m_isLocal ? other.localPosition : other.position;
				}
			}
		}
		return new Vector3(GetFloat("x", fallback.x), GetFloat("y", fallback.y), GetFloat("z", fallback.z));
	}

	/// <summary>
	/// Moves each target angle by whole turns to lie within half a turn of the start angle.
	/// </summary>
	private static Vector3 ShortestAngles(Vector3 from, Vector3 to)
	{
		return new Vector3(
			from.x + Mathf.DeltaAngle(from.x, to.x),
			from.y + Mathf.DeltaAngle(from.y, to.y),
			from.z + Mathf.DeltaAngle(from.z, to.z));
	}

	private static Vector3 LerpVector(Vector3 from, Vector3 to, float t)
	{
		return from + (to - from) * t;
	}

	private static Color LerpColor(Color from, Color to, float t)
	{
		return new Color(
			from.r + (to.r - from.r) * t,
			from.g + (to.g - from.g) * t,
			from.b + (to.b - from.b) * t,
			from.a + (to.a - from.a) * t);
	}

	private static object LerpValue(object from, object to, float t)
	{
		if (from is Vector3)
		{
			return LerpVector((Vector3)from, (Vector3)to, t);
		}
		if (from is Vector2)
		{
			Vector2 from2 = (Vector2)from;
			Vector2 to2 = (Vector2)to;
			return from2 + (to2 - from2) * t;
		}
		if (from is Color)
		{
			return LerpColor((Color)from, (Color)to, t);
		}
		float fromValue = Convert.ToSingle(from);
		return fromValue + (Convert.ToSingle(to) - fromValue) * t;
	}

	private static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.easeOutQuad:
				return 1f - (1f - t) * (1f - t);
			case EaseType.easeInCubic:
				return t * t * t;
			case EaseType.easeOutCubic:
				return 1f - Mathf.Pow(1f - t, 3f);
			case EaseType.easeInQuint:
				return Mathf.Pow(t, 5f);
			case EaseType.easeOutQuint:
				return 1f - Mathf.Pow(1f - t, 5f);
			case EaseType.easeOutSine:
				return Mathf.Sin(t * Mathf.PI / 2f);
			case EaseType.easeInOutSine:
				return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
			case EaseType.easeOutExpo:
				return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f)
				{
					return t <= 0f ? 0f : 1f;
				}
				return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
			case EaseType.easeInOutCirc:
				return t < 0.5f
					? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f
					: (Mathf.Sqrt(1f - Mathf.Pow(-2f * t + 2f, 2f)) + 1f) / 2f;
			default:
				return t;
		}
	}
}
