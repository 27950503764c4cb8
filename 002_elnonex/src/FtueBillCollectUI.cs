/*
 * Shows bills being collected. GetBillWithAmount slides a currency panel into view, counts the
 * shown total up from its old value, and flies a bill image from the target's screen spot to the
 * counter. When the flight ends the final total is written, and after a one-second timer the panel
 * slides back out and the popup destroys itself. The running total lives in a static field, so it
 * carries over between popup instances.
 */
using UnityEngine;
using System.Collections;
using ELNONEX.Utils;
using ELNONEX;

public class FtueBillCollectUI : MonoBehaviour
{
	[SerializeField]
	private TMPro.TextMeshProUGUI m_textBillAmount;
	[SerializeField]
	private RectTransform m_imageBill;
	[SerializeField]
	private TMPro.TextMeshProUGUI m_textBillReward;
	[SerializeField]
	private RectTransform m_currencyTransform;

	/// <summary>
	/// Shared by every instance; Awake shows its current value before any increment.
	/// </summary>
	public static int billAmount = 0;

	private RectTransform m_canvasRectTransform;

	private int m_fullBill;
	private Vector3 m_startPosition;

	void Awake() 
	{
		m_canvasRectTransform = ManagerComponent<MainUiManager>.Instance.m_UiCanvas.GetComponent<RectTransform>();
		m_textBillAmount.text = billAmount.ToString();
	}

	public void GetBillWithAmount(Transform targetTransform, int amount)
	{
		m_textBillReward.text = "+" + amount.ToString();
		// The total is raised before the tweens so the count tween can start from billAmount minus
		// amount.
		billAmount += amount;

		Hashtable arguments = new Hashtable();
		arguments.Add("time", 0.5f);
		// Moves the panel's anchored y from 175 to -25 over half a second; OnBillMoveOut runs the
		// reverse.
		arguments.Add("from", 175);
		arguments.Add("to", -25);
		arguments.Add("onupdate", "OnCurrencyTransformUpdate");
		iTween.ValueTo(gameObject, arguments);

		arguments = new Hashtable();
		// Counts from the old total to the new one, e.g. 3 to 4 for an amount of 1, writing each
		// step to the text through OnGetBillWithAmountUpdate.
		arguments.Add("from", billAmount - amount);
		arguments.Add("to", billAmount);
		arguments.Add("time", 1.0f);
		arguments.Add("onupdate", "OnGetBillWithAmountUpdate");
		iTween.ValueTo(gameObject, arguments);

		Vector3 towardPoint = Camera.main.WorldToViewportPoint(targetTransform.position);
		// Turns the target's viewport position (0 to 1) into anchored coordinates centred on the
		// canvas: on a canvas 1000 wide, viewport x 0.75 gives 750 − 500 = 250.
		Vector2 locationVector = new Vector2(towardPoint.x * m_canvasRectTransform.sizeDelta.x - m_canvasRectTransform.sizeDelta.x * 0.5f,  towardPoint.y * m_canvasRectTransform.sizeDelta.y - m_canvasRectTransform.sizeDelta.y * 0.5f);
		m_imageBill.gameObject.SetActive(true);
		m_imageBill.anchoredPosition = locationVector;
		// The world position is read after anchoring so that OnBillPositionUpdate can lerp from it
		// to the counter.
		m_startPosition = m_imageBill.gameObject.transform.position;
		arguments = new Hashtable();
		arguments.Add("from", 0);
		arguments.Add("to", 1);
		arguments.Add("time", 0.75f);
		arguments.Add("onupdate", "OnBillPositionUpdate");
		arguments.Add("oncomplete", "OnGetFullBillFinished");
		iTween.ValueTo(gameObject, arguments);
	}

	void OnBillPositionUpdate(float value)
	{
		// The value runs from 0 to 1 over 0.75 s. The end point is read on each update, so the
		// bill follows the counter if the counter moves.
		m_imageBill.gameObject.transform.position = Vector3.Lerp(m_startPosition , m_textBillAmount.transform.position , value);
	}

	void OnCurrencyTransformUpdate(float value)
	{
		Vector2 location = m_currencyTransform.anchoredPosition;
		location.y = value;
		m_currencyTransform.anchoredPosition = location;
	}


	void OnGetBillWithAmountUpdate(int value)
	{
		m_textBillAmount.text = value.ToString();
	}

	void OnGetFullBillFinished()
	{
		// Writes the final total when the flight tween completes.
		m_textBillAmount.text = billAmount.ToString();
		m_imageBill.gameObject.SetActive(false);

		// animation
		Services.Get<TimerManager>().Schedule(1.0f , OnBillMoveOut);
	}

	void OnBillMoveOut(Timer timer)
	{
		Hashtable arguments = new Hashtable();
		arguments.Add("time", 0.5f);
		arguments.Add("from", -25);
		arguments.Add("to", 175);
		arguments.Add("onupdate", "OnCurrencyTransformUpdate");
		arguments.Add("oncomplete", "OnAnimationFinished");
		iTween.ValueTo(gameObject, arguments);
	}

	void OnAnimationFinished()
	{
		Destroy(gameObject);
	}
}
