/*
 * Spins paired menu flares. Each set's front plays its "flare" clip at flareRotateSpeed and its
 * back plays in reverse at two thirds of that, so a speed of 3 runs the back at -2.
 */
using UnityEngine;

public class MenuFlare : MonoBehaviour
{
	public float flareRotateSpeed;
	public FlareSet[] flares;
	
	void Start()
	{
		StartAnimation();
	}
	
	private void StartAnimation()
	{
		foreach (var item in flares)
		{
			item.flareFront.animation.Play();
			item.flareFront.animation["flare"].speed = flareRotateSpeed;
			// Random start points keep the flares from turning in step.
			item.flareFront.animation["flare"].normalizedTime = Random.value;
			
			item.flareBack.animation.Play();
			item.flareBack.animation["flare"].speed = -flareRotateSpeed/1.5f;
			item.flareBack.animation["flare"].normalizedTime = Random.value;
		}
	}
	
	private void StopAnimation()
	{
		foreach (var item in flares)
		{
			item.flareFront.animation.Stop();
			item.flareBack.animation.Stop();
		}
	}
	
	[System.Serializable]
	public class FlareSet
	{
		public GameObject flareFront;
		public GameObject flareBack;
	}
}
