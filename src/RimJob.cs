/*
 * Makes this collider a trigger and sends StartRimJobTimer up the hierarchy of colliders tagged
 * Projectile that enter it.
 */
using UnityEngine;

public class RimJob : MonoBehaviour
{
	private void Awake()
	{
		if (!this.collider.isTrigger)
		{
			this.collider.isTrigger = true;
		}
	}
	
	private void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag("Projectile"))
		{
			col.SendMessageUpwards("StartRimJobTimer");
		}
	}
}
