/*
 * Activate puts this object at a point and marks it as out of the pool, and while it is out it
 * spins 80 degrees per second. CheckInvokeAndInvoke is given SendBackToPool and timeToPlay, and
 * SendBackToPool parks the object back at the pool transform.
 */
using UnityEngine;

public class Stars : MonoBehaviour
{
	private Transform myTransform;
	public float timeToPlay = 2.2f;
	private bool isInPool;
	private Transform poolTransform;
	
	public Transform SetPoolTransform
	{
		set
		{
			this.poolTransform = value;
		}
	}
	
	public bool IsInPool
	{
		get
		{
			return this.isInPool;
		}
	}
	
	private void Awake()
	{
		this.myTransform = this.transform;
		this.isInPool = true;
	}
	
	private void Update()
	{
		if (!this.isInPool)
		{
			this.myTransform.Rotate(Vector3.up * 80f * Time.deltaTime);
		}
	}
	
	public void Activate(Vector3 pos)
	{
		this.isInPool = false;
		this.myTransform.position = pos;
		this.CheckInvokeAndInvoke("SendBackToPool", this.timeToPlay);
	}
	
	private void SendBackToPool()
	{
		// SetPoolTransform must have been assigned first, because this position is read from it.
		this.myTransform.position = this.poolTransform.position;
		this.isInPool = true;
	}
}
