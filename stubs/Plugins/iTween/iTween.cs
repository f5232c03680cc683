// Stand-in for the iTween tweening library, written from the game's calls alone. Each tween is an
// iTween component added to its target and runs on game time (Time.deltaTime); it removes itself when
// done. ValueTo sends its "onupdate" method (by name) each frame with the value, ending with "to",
// then sends "oncomplete".
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear }

	enum Kind { Move, Fade, Value }

	Kind kind;
	float time, elapsed;
	Vector3 moveFrom, moveTo;
	float from, to;
	string onUpdate, onComplete;
	GameObject onUpdateTarget, onCompleteTarget;
	bool started;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		iTween t = Launch(target, Kind.Move, null, time);
		t.moveTo = position;
	}

	// Fades the alpha of the target's (and its children's) materials.
	public static void FadeTo(GameObject target, float alpha, float time)
	{
		iTween t = Launch(target, Kind.Fade, null, time);
		t.to = alpha;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		string update = args["onupdate"] as string;
		iTween t = Launch(target, Kind.Value, update, Number(args["time"], 1f));
		t.from = Number(args["from"], 0f);
		t.to = Number(args["to"], 0f);
		t.onUpdate = update;
		t.onUpdateTarget = args["onupdatetarget"] as GameObject ?? target;
		t.onComplete = args["oncomplete"] as string;
		t.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
	}

	// Puts the target at percent (0..1) along a smooth curve through the points.
	public static void PutOnPath(GameObject target, Vector3[] path, float percent)
	{
		target.transform.position = PointOnPath(path, percent);
	}

	static float Number(object o, float otherwise)
	{
		return o == null ? otherwise : System.Convert.ToSingle(o);
	}

	// A new tween of the same kind (and, for ValueTo, the same update method) replaces a running one.
	static iTween Launch(GameObject target, Kind kind, string update, float time)
	{
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.kind == kind && old.onUpdate == update)
			{
				old.enabled = false;
				Destroy(old);
			}
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.time = time;
		return t;
	}

	void Update()
	{
		if (!started)
		{
			started = true;
			moveFrom = transform.position;
			from = kind == Kind.Fade ? Alpha() : from;
		}
		elapsed += Time.deltaTime;
		float u = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
		switch (kind)
		{
			case Kind.Move:
				transform.position = Vector3.Lerp(moveFrom, moveTo, u);
				break;
			case Kind.Fade:
				SetAlpha(Mathf.Lerp(from, to, u));
				break;
			case Kind.Value:
				if (!string.IsNullOrEmpty(onUpdate) && onUpdateTarget != null)
					onUpdateTarget.SendMessage(onUpdate, u >= 1f ? to : Mathf.Lerp(from, to, u), SendMessageOptions.DontRequireReceiver);
				break;
		}
		if (u >= 1f)
		{
			Destroy(this);
			if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null)
				onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
		}
	}

	float Alpha()
	{
		Renderer r = GetComponentInChildren<Renderer>();
		return r != null && r.material != null ? r.material.color.a : 1f;
	}

	void SetAlpha(float a)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			if (r.material == null)
				continue;
			Color c = r.material.color;
			c.a = a;
			r.material.color = c;
		}
	}

	// Catmull-Rom curve through the points, the end points repeated as outer control points.
	static Vector3 PointOnPath(Vector3[] pts, float percent)
	{
		if (pts.Length == 1)
			return pts[0];
		int sections = pts.Length - 1;
		float u = Mathf.Clamp01(percent) * sections;
		int i = Mathf.Min(Mathf.FloorToInt(u), sections - 1);
		u -= i;
		Vector3 a = pts[Mathf.Max(i - 1, 0)], b = pts[i], c = pts[i + 1], d = pts[Mathf.Min(i + 2, sections)];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}
}
