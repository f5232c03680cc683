/*
 * Jitters the object around its recorded local position while a shake countdown runs, then snaps
 * it back. SetShakeSettings sets the jitter radius and restarts the countdown only when both
 * arguments are positive, and the countdown drains by decreaseFactor per second.
 */
using System;
using UnityEngine;

public class ShakingIcon : MonoBehaviour
{
	private float shakeDistance;
	private float shakePeriod;
	private bool isShaking;
	private EZAnimation anim;
	private float shake;
	public Vector3 startPos = new Vector3(0f, 0f, 0f);
	private EZAnimation.Interpolator interpolator = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear);
	private float shakeAmount = 0.7f;
	private float decreaseFactor = 1f;
	
	public bool IsShaking
	{
		get
		{
			return this.isShaking;
		}
	}
	
	private void Awake()
	{
		this.startPos = this.transform.localPosition;
	}
	
	private void Start()
	{
		this.startPos = this.transform.localPosition;
		this.gameObject.transform.tag = "THROB";
	}
	
	private void Update()
	{
		if (this.shake > 0f)
		{
			// Picks a random point within shakeAmount of the origin, then flattens it so the icon
			// only moves in its local x-y plane.
			Vector3 offset = UnityEngine.Random.insideUnitSphere * this.shakeAmount;
			offset.z = 0f;
			this.transform.localPosition = this.startPos + offset;
			this.shake -= Time.deltaTime * this.decreaseFactor;
		}
		else
		{
			this.shake = 0f;
			this.transform.localPosition = this.startPos;
		}
	}
	
	public void SetShakeSettings(float distance, float period)
	{
		this.shakeAmount = distance;
		this.StopAnimation();
		if (distance > 0f && period > 0f)
		{
			this.StartAnimation();
		}
	}
	
	public void StopAnimation()
	{
		this.shake = 0f;
	}
	
	private void StartAnimation()
	{
		// With the default decreaseFactor of 1, a shake lasts about 20 seconds.
		this.shake = 20f;
	}
	
	private void DoOutAnimation(EZAnimation ez)
	{
	}
	
	private void DoInAnimation(EZAnimation ez)
	{
	}
}
