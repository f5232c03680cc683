/*
 * Keeps a looping coin sound playing while StartSound keeps being called. Each call records the
 * time and starts a check 0.6 s later. That check stops the audio if no request came in the last
 * 0.5 s. Update and the check also stop the sound while the game is paused at timeScale 0.
 */
using UnityEngine;
using System.Collections;

public class CoinSoundControl : MonoBehaviour {
	
	/// <summary>
	/// Set in Start, so callers must wait until Start has run.
	/// </summary>
	public static CoinSoundControl instance;
	float timeSinceLastSoundRequest;
	
	SoundManager soundManager;
	float soundTimeout = 0.5f;
	
	// Use this for initialization
	void Start () 
	{
		instance = this;
        soundManager = SoundManager.GetInstance;
	}
	
	public void StartSound(){
		if(soundManager.GetSoundOn()){
			timeSinceLastSoundRequest = Time.time;
			
			if(!audio.isPlaying){
				audio.Play();
			}
			
		}
		
		// The check starts even when sound is off, so a pause still stops any playing audio.
		StartCoroutine("CheckForStop");
	}
	
	public IEnumerator CheckForStop(){
		yield return new WaitForSeconds(soundTimeout + 0.1f);

		
		if(((Time.time - timeSinceLastSoundRequest)  > soundTimeout && audio.isPlaying) || Time.timeScale == 0)
		  audio.Stop();		
	}
	
	public void Update(){
		if(Time.timeScale == 0)
			if(audio.isPlaying)
		  audio.Stop();
	}
	
	public void ForceStop(){
		if(audio.isPlaying)
		  audio.Stop();
	}
}
