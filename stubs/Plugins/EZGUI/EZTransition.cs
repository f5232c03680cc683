// Stand-in for EZ GUI's state transitions (EZTransition, EZTransitionList), written from the game's
// calls alone. A started transition ends on the animator's next frame and calls its end delegates.
// animationTypes is kept as data only (no scene gives it values).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EZTransition
{
	public enum ANIM_KIND { }

	public delegate void OnTransitionEndDelegate(EZTransition transition);

	public ANIM_KIND[] animationTypes = new ANIM_KIND[0];

	GameObject mainSubject;
	readonly List<GameObject> subSubjects = new List<GameObject>();
	OnTransitionEndDelegate endDelegates;
	bool running;

	EZTransition() { }

	public EZTransition(string n)
	{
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
