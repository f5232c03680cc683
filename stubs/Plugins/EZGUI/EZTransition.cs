// Stand-in for EZ GUI's state transitions (EZTransition, EZTransitionList), written from the game's
// calls alone. A transition runs for `duration` seconds of real time once started, then calls its end
// delegates. The kinds listed in animationTypes are kept as data only (no scene gives them values).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EZTransition
{
	public enum ANIM_KIND { AnimateScale, AnimatePosition, FadeMaterial }

	public delegate void OnTransitionEndDelegate(EZTransition transition);

	public string name;
	public ANIM_KIND[] animationTypes = new ANIM_KIND[0];
	public float duration;

	GameObject mainSubject;
	readonly List<GameObject> subSubjects = new List<GameObject>();
	OnTransitionEndDelegate endDelegates;
	bool running;
	float elapsed;

	EZTransition() { }

	public EZTransition(string n)
	{
		name = n;
	}

	public GameObject MainSubject
	{
		get { return mainSubject; }
		set { mainSubject = value; }
	}

	public void AddSubSubject(GameObject go)
	{
		if (go != null && !subSubjects.Contains(go))
			subSubjects.Add(go);
	}

	public void AddTransitionEndDelegate(OnTransitionEndDelegate del) { endDelegates += del; }
	public void RemoveTransitionEndDelegate(OnTransitionEndDelegate del) { endDelegates -= del; }

	public bool IsRunning() { return running; }

	public void Start()
	{
		running = true;
		elapsed = 0f;
		EZAnimator.instance.Add(this);
	}

	// Finishes now and calls the end delegates.
	public void End()
	{
		if (!running)
			return;
		running = false;
		EZAnimator.Remove(this);
		if (endDelegates != null)
			endDelegates(this);
	}

	// Stops a running transition at its end point.
	public void StopSafe()
	{
		End();
	}

	internal void Step(float dt)
	{
		elapsed += dt;
		if (elapsed >= duration)
			End();
	}
}

[System.Serializable]
public class EZTransitionList
{
	public EZTransition[] list;

	EZTransitionList() { }

	public EZTransitionList(EZTransition[] l)
	{
		list = l;
	}
}
