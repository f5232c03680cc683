// Stand-in helper shared by the SDK stand-ins (no outside SDK of its own): the native side of an SDK answers a call
// on a later frame, so the stand-ins queue their answers here and a hidden runner object drains the queue in its
// Update. Also gives the plausible price strings the store stand-ins answer with.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class SdkAnswers
{
	static readonly Queue<Action> pending = new Queue<Action>();
	static SdkAnswerRunner runner;

	// Runs the answer in the next frame's Update (answers queued while draining wait one more frame).
	internal static void Post(Action answer)
	{
		if (runner == null)
		{
			// No runner, or it was destroyed (EngineHost.Reset): answers queued for the old game are dropped.
			pending.Clear();
			GameObject go = new GameObject("SdkAnswers");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<SdkAnswerRunner>();
		}
		pending.Enqueue(answer);
	}

	internal static void Drain()
	{
		for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
			pending.Dequeue()();
	}

	// A plausible store price for a product id, read off the amount in its name.
	internal static string PriceFor(string sku)
	{
		string s = (sku ?? "").ToLowerInvariant();
		if (s.Contains("1000")) return "$34.99";
		if (s.Contains("500")) return "$19.99";
		if (s.Contains("250")) return "$9.99";
		if (s.Contains("125")) return "$4.99";
		if (s.Contains("25")) return "$0.99";
		if (s.Contains("ads")) return "$2.99";
		if (s.Contains("bundle")) return "$1.99";
		return "$0.99";
	}
}

internal class SdkAnswerRunner : MonoBehaviour
{
	void Update()
	{
		SdkAnswers.Drain();
	}
}
