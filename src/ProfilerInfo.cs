/*
 * Starts profiling to a binary log file, then shows and logs used heap size each GUI pass.
 */
using UnityEngine;

public class ProfilerInfo : MonoBehaviour {
	void Start () {
		Profiler.logFile = "/sdcard/UnityProfilerLog.log";
		Profiler.enableBinaryLog = true;
		Profiler.enabled = true;
	}
	
	void OnGUI ()
	{
		GUI.Label( new Rect(1, 1, 500, 20), "Profiler Heap Size:" + Profiler.usedHeapSize );
			Debug.Log("Heap_Size:" + Profiler.usedHeapSize );
	}
}
