using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.Input
{
	/// <summary>
	/// Turns the first finger on the screen into press, tap and swipe calls on the listeners.
	/// A finger that moves SWIPE_DISTANCE pixels or more from where it went down swipes; one
	/// lifted before that taps. Each gesture goes to the first listener that takes it.
	/// </summary>
	public class TouchInput
	{
		private const float SWIPE_DISTANCE = 10.0f;

		private List<IInputListener> m_listeners = new List<IInputListener>();
		private IInputListener m_swipeListener;
		private bool m_isDown;
		private bool m_isSwiping;
		private Vector2 m_startPosition;
		private Vector2 m_lastPosition;

		public void AddListener(IInputListener listener)
		{
			if (!m_listeners.Contains(listener))
			{
				m_listeners.Add(listener);
			}
		}

		public void RemoveListener(IInputListener listener)
		{
			m_listeners.Remove(listener);
			if (m_swipeListener == listener)
			{
				m_swipeListener = null;
			}
		}

		public virtual void Update(float deltaTime)
		{
			if (UnityEngine.Input.touchCount == 0)
			{
				// A finger that is gone without an Ended phase is released where it was last seen.
				Release(m_lastPosition);
				return;
			}

			Touch touch = UnityEngine.Input.touches[0];
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				Release(touch.position);
			}
			else if (!m_isDown)
			{
				Press(touch.position);
			}
			else
			{
				Move(touch.position);
			}
		}

		protected void Press(Vector2 position)
		{
			m_isDown = true;
			m_isSwiping = false;
			m_swipeListener = null;
			m_startPosition = position;
			m_lastPosition = position;

			var hitObjects = GetHitObjects(position);
			foreach (var listener in m_listeners.ToArray())
			{
				if (listener.OnPress(position, hitObjects)) break;
			}
		}

		protected void Move(Vector2 position)
		{
			if (!m_isDown) return;

			m_lastPosition = position;
			if (!m_isSwiping)
			{
				if ((position - m_startPosition).magnitude < SWIPE_DISTANCE) return;

				m_isSwiping = true;
				var startHitObjects = GetHitObjects(position);
				foreach (var listener in m_listeners.ToArray())
				{
					if (listener.OnSwipeStarted(m_startPosition, position, startHitObjects))
					{
						m_swipeListener = listener;
						break;
					}
				}
			}

			if (m_swipeListener != null)
			{
				m_swipeListener.OnSwipeMoved(m_startPosition, position, GetHitObjects(position));
			}
		}

		protected void Release(Vector2 position)
		{
			if (!m_isDown) return;

			m_isDown = false;

			var hitObjects = GetHitObjects(position);
			if (m_isSwiping)
			{
				if (m_swipeListener != null)
				{
					m_swipeListener.OnSwipeReleased(m_startPosition, position, hitObjects);
				}
			}
			else
			{
				foreach (var listener in m_listeners.ToArray())
				{
					if (listener.OnTap(position, hitObjects)) break;
				}
			}

			m_isSwiping = false;
			m_swipeListener = null;
		}

		/// <summary>
		/// The object the main camera sees under the screen position, if any.
		/// </summary>
		private List<GameObject> GetHitObjects(Vector2 position)
		{
			var hitObjects = new List<GameObject>();
			Camera camera = Camera.main;
			if (camera == null || Screen.width == 0 || Screen.height == 0) return hitObjects;

			Ray ray = camera.ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0.0f));
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, float.MaxValue, ~0) && hit.collider != null)
			{
				hitObjects.Add(hit.collider.gameObject);
			}
			return hitObjects;
		}
	}
}
