using UnityEngine;

/// <summary>
/// Starts this object's AudioSource clip through SoundManager; the final argument is true.
/// </summary>
public class PlayMusic : MonoBehaviour {
		
	
	// Use this for initialization
	void Start () {
		SoundManager.GetInstance.PlayMusic(audio, audio.clip, true);
	}
}
