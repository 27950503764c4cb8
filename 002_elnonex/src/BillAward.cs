/*
 * A pickup that spins every frame. On FTUE_BILL_FLY_UP it opens the bill-collect popup for one
 * bill, tweens itself upward while fading its texture to transparent, and destroys itself when the
 * move completes. The event listener is created in Awake and torn down in both OnDestroy and
 * OnFlyUpFinished.
 */
using UnityEngine;
using System.Collections;

using ELNONEX.Event;

public class BillAward : MonoBehaviour
{
	[SerializeField] 
	private GameObject m_texture;
	[SerializeField]
	private float m_rotateSpeed = 100f;
	[SerializeField]
	private float m_flyUpDuration = 1.0f;

	private Transform m_transform;
	private bool m_flyUp;

	private GameEventListener m_eventListener;

	void Awake()
	{
		m_transform = transform;
		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent(EGameEvents.FTUE_BILL_FLY_UP, OnBillFlyUp);
	}

	void Update()
	{
		m_transform.Rotate(Vector3.up * m_rotateSpeed * Time.deltaTime);
	}

	void OnDestroy()
	{
		if(m_eventListener != null)
		{
			m_eventListener.Destroy();
			m_eventListener = null;
		}
	}

	EventResult OnBillFlyUp(object eventData)
	{
		// After the first event, m_flyUp makes repeats do nothing, so the popup and tweens start
		// only once.
		if(m_flyUp)
		{
			return null;
		}
		m_flyUp = true;

		ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueBillCollectUI>("Assets/Bundles/UIPrefabs/Popup/FtueBillCollectUI.prefab",
			(p_popup) =>
			{
				p_popup.GetBillWithAmount(transform, 1);
			}, false);

		Hashtable arguments = new Hashtable();
		// Rises half a unit in local space over m_flyUpDuration seconds, e.g. from y 1.0 to 1.5.
		// When done, iTween calls OnFlyUpFinished on this object by name.
		arguments.Add("y" , m_transform.localPosition.y + 0.5f);
		arguments.Add("isLocal" , true);
		arguments.Add("time" , m_flyUpDuration);
		arguments.Add("oncomplete" , "OnFlyUpFinished");
		arguments.Add("oncompletetarget" , gameObject);
		iTween.MoveTo(gameObject , arguments);
		arguments = new Hashtable();
		arguments.Add("a" ,0 );
		arguments.Add("time" , m_flyUpDuration);
		iTween.ColorTo(m_texture , arguments);
		return null;
	}

	void OnFlyUpFinished()
	{
		// Clearing the field here means the later OnDestroy sees null and does not destroy the
		// listener a second time.
		if(m_eventListener != null)
		{
			m_eventListener.Destroy();
			m_eventListener = null;
		}
		Destroy(gameObject);
	}
}
