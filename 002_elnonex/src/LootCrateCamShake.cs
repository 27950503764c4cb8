/*
 * Eases this object toward a target point each frame. While shaking, the target jumps to a random
 * offset of up to shakeAmount per axis from the start position every 1/shakeSpeed seconds;
 * otherwise it rests on the start position.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class LootCrateCamShake : MonoBehaviour
{
	public LootCrateCamShake()
	{
	}

	private void Start()
	{
		this.isShaking = false;
		this.shakeAmount = 0f;
		this.shakeSpeed = 0f;
		this.moveSpeed = 10f;
		this.originalPos = base.transform.position;
		this.modifiedPos = base.transform.position;
	}

	private void Update()
	{
		// Covers deltaTime*moveSpeed of the remaining gap per frame: at 60 fps and moveSpeed 10,
		// about a sixth.
		base.transform.Translate((this.modifiedPos - base.transform.position) * global::UnityEngine.Time.deltaTime * this.moveSpeed);
		if (this.isShaking)
		{
			this.timeElapsed += global::UnityEngine.Time.deltaTime;
			if (this.timeElapsed > 1.0 / this.shakeSpeed)
			{
				// Snaps back to the start before choosing the next offset.
				base.transform.position = this.originalPos;
				this.modifiedPos.x = this.originalPos.x + global::UnityEngine.Random.Range(this.shakeAmount, this.shakeAmount * -1f);
				this.modifiedPos.y = this.originalPos.y + global::UnityEngine.Random.Range(this.shakeAmount, this.shakeAmount * -1f);
				this.modifiedPos.z = this.originalPos.z + global::UnityEngine.Random.Range(this.shakeAmount, this.shakeAmount * -1f);
				this.timeElapsed = 0f;
				return;
			}
		}
		else
		{
			this.modifiedPos = this.originalPos;
		}
	}

	public bool isShaking;

	public float shakeAmount;

	public float shakeSpeed;

	public float moveSpeed;

	private Vector3 originalPos;

	private Vector3 modifiedPos;

	private float timeElapsed;
}
