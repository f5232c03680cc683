/*
 * Routes sound effects and music to AudioSources through a singleton that lasts across scene
 * loads. An effect plays on the caller's source when that source is idle. Otherwise it plays on a
 * pooled source added to this GameObject, which returns to the pool after the clip's length. After
 * playback, the unloadClip coroutine unloads the clips of non-looping sources. Turning sound off
 * mutes the whole AudioListener, while the music flag only affects later PlayMusic calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	private static SoundManager myInstance;
	private bool musicOn = true;
	private bool soundsOn = true;
	
	private AudioSource currentMusicSource;
	private AudioClip currentMusicClip;
	
	/// <summary>
	/// Holds idle temporary sources. Their components are never removed, so the pool grows to the
	/// largest number of overlapping fallback sounds.
	/// </summary>
	private List<AudioSource> audioSourcePool;
	
	public static SoundManager GetInstance {
		get { 
			return myInstance; 
		}
	}

	// Use this for initialization
	private void Awake() {
		if(myInstance != null){
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		myInstance = this;
		name = myInstance.GetType().ToString();
		audioSourcePool = new List<AudioSource>();
	}
	
	public void ClearCache(){
		currentMusicSource = null;
		currentMusicClip = null;
	}
	
	public void SetMusicOn(bool on){
		musicOn = on;
	}
	
	/// <summary>
	/// Looping sources are skipped. For others, it waits until the source stops or is destroyed,
	/// detaches the clip and then unloads it. A destroyed source ends the coroutine without
	/// unloading.
	/// </summary>
	internal IEnumerator unloadClip(AudioSource src){
		if(!src.loop){
			while (src && src.isPlaying) { yield return null; }
			if (!src) { yield break; }
			AudioClip temp = src.clip;
			src.clip = null;
			Resources.UnloadAsset(temp);
		}
	}
	
	public void SetSoundOn(bool on){
		soundsOn = on;
		// Muting the listener also silences music, and soundsOn also blocks new PlaySound calls.
		if(on){
			AudioListener.volume = 1; //unmute the sound
		}else{
			AudioListener.volume = 0; //mute the sound
		}
	}
	
	public bool GetMusicOn(){
		return musicOn;
	}

	public bool GetSoundOn () {
		return soundsOn;
	}
	
	/// <summary>
	/// Reuses the first idle source. Otherwise it adds a new one with playOnAwake off so it stays
	/// silent until Play.
	/// </summary>
	private AudioSource GetAvailableAudioSource(){
		if(audioSourcePool.Count > 0){
			AudioSource src = audioSourcePool[0];
			audioSourcePool.Remove(src);
			return src;
		}else{
			AudioSource tmpAudio = gameObject.AddComponent<AudioSource>();
	      	tmpAudio.playOnAwake = false;
			return tmpAudio;
		}
	}

	/// <summary>
	/// Ignores soundsOn. A busy source keeps its clip, and the unload coroutine later unloads
	/// whatever clip that source was playing.
	/// </summary>
	public void PlaySoundNoPool (AudioSource audioSource, AudioClip clip) {
		if (!audioSource.isPlaying) {
			audioSource.clip = clip;
			audioSource.Play();
		}
		StartCoroutine("unloadClip",audioSource);
	}
	
	public void PlaySound(AudioSource audioSource, AudioClip clip) {
		PlaySound(audioSource, clip, 1);
	}

	public void PlaySound(AudioSource audioSource, AudioClip clip, float volume) {
		if(soundsOn){
			// A null or busy source falls back to a temporary source, so the effect does not cut
			// off the current one.
			if (audioSource == null || audioSource.isPlaying) {
				StartCoroutine(PlayWithTmpAudioSource(clip, volume));
			} else {
				audioSource.volume = volume;
				audioSource.clip = clip;
				// A disabled source is given the clip but not played, so unloadClip finds it idle
				// and unloads the clip at once.
				if (audioSource.enabled) {
					audioSource.Play();
				}
				StartCoroutine("unloadClip",audioSource);
			}
		}
	}
	
	private IEnumerator PlayWithTmpAudioSource(AudioClip clip, float volume) {
		AudioSource tmpAudio = GetAvailableAudioSource();
		tmpAudio.volume = volume;
		tmpAudio.clip = clip;
		tmpAudio.Play();
		
		// With a null clip there is no wait, and the source returns to the pool immediately.
		if(tmpAudio && tmpAudio.clip) {
			yield return new WaitForSeconds(tmpAudio.clip.length);
		} else {
			Debug.LogError("Tried playing a null sound, or got played and nulled before check?");
		}
		audioSourcePool.Add(tmpAudio);
		StartCoroutine("unloadClip",tmpAudio);
	}
	
	public void PlayMusic(AudioSource audioSource, AudioClip clip, bool loop) {
		// The source and clip are remembered even when music is off, so RestartMusic or
		// PlayPausedMusic can play them later.
		currentMusicSource = audioSource;
		currentMusicClip = clip;
		if(musicOn){
			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.Play();
		}
		StartCoroutine("unloadClip",audioSource);
	}
	
	public void StopMusic(){
		if (currentMusicSource != null) {
			currentMusicSource.Stop();			
		}
	}

	/// <summary>
	/// Stops the pooled sources, the ones playing as well as the idle ones, not sources passed in by
	/// callers.
	/// </summary>
	public void StopSounds(){
		foreach (AudioSource audioSource in gameObject.GetComponents<AudioSource>()) {
			audioSource.Stop();	
		}
	}
	
	public void PauseMusic(){
		if (currentMusicSource != null) {
			currentMusicSource.Pause();			
		}
	}
	
	/// <summary>
	/// Does not check musicOn.
	/// </summary>
	public void PlayPausedMusic(){
		if (currentMusicSource != null) {
			currentMusicSource.Play();			
		}
	}
	
	//This restarts the currentMusicClip from the beginning
	public void RestartMusic(){
		if (currentMusicSource != null) {
			currentMusicSource.clip = currentMusicClip;
			currentMusicSource.Play();			
		}
	}
	
}
