using UnityEngine;
using System.Collections;


public class HUDFPS : MonoBehaviour
{
	// Attach this to a SpriteText to make a frames/second indicator.
	//
	// It calculates frames/second over each updateInterval,
	// so the display does not keep changing wildly.
	//
	// It is also fairly accurate at very low FPS counts (<10).
	// We do this not by simply counting frames per interval, but
	// by accumulating FPS for each frame. This way we end up with
	// correct overall FPS even if the interval renders something like
	// 5.5 frames.

	public float updateInterval = 0.5f;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	SpriteText myText;
	
	float accumFramesForAvg;
	float totalFramesToAvg;
	
	public float secondsToCount;
	
	public static HUDFPS instance;
	
	/// <summary>
	/// Keeps only the first instance; later copies destroy their GameObject.
	/// </summary>
	void Start()
	{
		if(instance) {
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		timeleft = updateInterval;
		
		myText = GetComponent<SpriteText>();
	}

	/// <summary>
	/// Mean of the interval FPS values since the last reset (0 when no interval ended); it also
	/// resets both sums.
	/// </summary>
	public float StopAndGetAverage() {
		float returnVal = totalFramesToAvg > 0 ? accumFramesForAvg / totalFramesToAvg : 0;
		
		accumFramesForAvg = 0;
		totalFramesToAvg = 0;
		
		return returnVal;
	}
	
	bool timeOutStarted;
	bool stopTimeout;
	
	// Update is called once per frame
	void Update()
	{	
		// The stop timer starts on the first Update. After secondsToCount the meter freezes and
		// shows the average.
		if(!timeOutStarted) {
			timeOutStarted = true;
			StartCoroutine("StopUpdate");
		}
		
		if(!stopTimeout) {
			timeleft -= Time.deltaTime;
			// This frame's rate scaled by timeScale: a 0.02 s frame at timeScale 1 adds 50. A
			// paused frame (no time passed) is not counted.
			if(Time.deltaTime > 0) {
				accum += Time.timeScale/Time.deltaTime;
				++frames;
			}
			
			// Interval ended - update GUI text and start new interval
			if (timeleft <= 0.0)
			{
				// display two fractional digits (f2 format)
				float fps = accum/frames;
				string format = System.String.Format("{0:F2}",fps);
				myText.Text = format;
				
				// Each interval's FPS is truncated to an int before it is averaged.
				accumFramesForAvg += (int)fps;
				++totalFramesToAvg;
				
				timeleft = updateInterval;
				accum = 0.0F;
				frames = 0;
			}
		}
	}
	
	IEnumerator StopUpdate() {
		Debug.LogError("Started");
		yield return new WaitForSeconds(secondsToCount);
		Debug.LogError("Stopped");	
		stopTimeout = true;
		string format = System.String.Format("{0:F2}",StopAndGetAverage());
		myText.Text = format;
	}
}
