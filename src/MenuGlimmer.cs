/*
 * Emits one particle from this object's emitter after each random wait between delayMin and
 * delayMax seconds, looping while the emitter exists.
 */
using System.Collections;
using UnityEngine;

public class MenuGlimmer : MonoBehaviour
{
	private ParticleEmitter glimmer;
	public float delayMin = 1f;
	public float delayMax = 5f;
	
	void Start()
	{
		glimmer = gameObject.particleEmitter;
		StartCoroutine(Glimmer());
	}
	
	IEnumerator Glimmer()
	{
		while (glimmer != null)
		{
			yield return new WaitForSeconds(Random.Range(delayMin, delayMax));
			glimmer.Emit(1);
		}
	}
}
