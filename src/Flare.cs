/*
 * Pooled particle effect: Activate turns on the child emitters at a position, and three seconds
 * later, or sooner through SendBackToPool, it stops them, clears their particles and moves back to
 * the pool transform. Start must run before Activate or SetLayer, since it fills the emitter
 * array, and SetPoolTransform must be assigned before any return.
 */
using System.Collections;
using UnityEngine;

public class Flare : MonoBehaviour
{
	public float timeToPlay = 10.5f;
	
	Transform myTransform;
	Transform poolTransform;
	public Transform SetPoolTransform
	{
		set
		{
			poolTransform = value;
		}
	}
	
	bool isInPool;
	public bool IsInPool
	{
		get
		{
			return isInPool;
		}
	}
	
	ParticleEmitter[] particleSystems;
	
	
	void Awake()
	{
		myTransform = transform;
		isInPool = true;
	}
	
	// Use this for initialization
	void Start () 
	{
		particleSystems = GetComponentsInChildren<ParticleEmitter>();
		EnableParticles( false );
	}
	
	public void SetLayer( string layer  )
	{
		gameObject.layer = LayerMask.NameToLayer(layer);
		foreach( ParticleEmitter ps in particleSystems )
			ps.gameObject.layer = LayerMask.NameToLayer(layer);
	}
	
	void EnableParticles( bool on  )
	{
		foreach( ParticleEmitter ps in particleSystems )
		{
			ps.enabled = on;
                // Emission is switched on for every call, then turned back off below when
                // disabling.
                ps.emit = true;
                
            if( !on )
            {
                ps.emit = false;
                ps.ClearParticles();
            }
		}
	}
	
	public void Activate( Vector3 pos  )
	{
        EnableParticles(true);
		isInPool = false;
		
		myTransform.position = pos;
		
		// Started by name so that StopCoroutine with the same string can cancel it.
		StartCoroutine("CleanupJustInCase");
	}
	
	public IEnumerator CleanupJustInCase()
	{
		yield return new WaitForSeconds(3.0f);
		SendBackToPool();
	}
	
	public void KillParticles()
	{
		EnableParticles( false );
	}
	
	public void SendBackToPool()
	{
		// Cancels a pending timer so an early return is not repeated three seconds later.
		StopCoroutine("CleanupJustInCase");
		
		EnableParticles( false );
		
		myTransform.position = poolTransform.position;
		
		isInPool = true;
	}
}
