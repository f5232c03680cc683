// Stand-in for EZ GUI's animation classes (EZAnimation, AnimateScale, AnimatePosition, FadeMaterial,
// EZAnimator), written from the game's calls alone. Animations run on real (unscaled) time, so they
// play while the game is paused (Time.timeScale == 0).
using System.Collections.Generic;
using UnityEngine;

public abstract class EZAnimation
{
	/// <summary>
	/// This stub offers only To; EZ GUI's ANIM_MODE also has By and FromTo.
	/// </summary>
	public enum ANIM_MODE { To }

	public enum EASING_TYPE
	{
		Linear,
		QuadraticIn, QuadraticOut, QuadraticInOut,
		CubicIn, CubicOut, CubicInOut,
		SinusoidalIn, SinusoidalOut, SinusoidalInOut,
		CircularIn, CircularOut, CircularInOut,
		ElasticIn, ElasticOut, ElasticInOut
	}

	// (elapsed time, start value, change, duration) -> value
	public delegate float Interpolator(float time, float start, float delta, float duration);
	public delegate void CompletionDelegate(EZAnimation anim);

	protected const float defaultDuration = 0.3f;

	protected Interpolator interpolator;
	protected float duration;
	float delay, elapsed;
	bool started;
	CompletionDelegate startDelegate, completedDelegate;
	internal bool running;

	// What EZAnimator.Stop(obj) compares against.
	internal abstract object Subject { get; }
	// The subject was destroyed: the animation is dropped without calling its delegates.
	protected abstract bool SubjectGone { get; }
	// Reads the start value from the subject.
	protected abstract void Capture();
	// Applies the value at time t (0..duration); t >= duration gives the destination.
	protected abstract void Apply(float t);

	protected float Ease(float t, float from, float to)
	{
		if (t >= duration)
			return to;
		return interpolator(t, from, to - from, duration);
	}

	protected void Begin(Interpolator interp, float dur, float del, CompletionDelegate startDel, CompletionDelegate endDel)
	{
		interpolator = interp ?? GetInterpolator(EASING_TYPE.Linear);
		duration = dur;
		delay = del;
		startDelegate = startDel;
		completedDelegate = endDel;
		running = true;
		EZAnimator.instance.Add(this);
		// Without a delay the start value is taken now; a zero-length animation shows its end value
		// at once and calls its delegate on the animator's next update.
		if (delay <= 0f && !SubjectGone)
		{
			started = true;
			Capture();
			if (duration <= 0f)
				Apply(0f);
			if (startDelegate != null)
				startDelegate(this);
		}
	}

	internal void Step(float dt)
	{
		if (SubjectGone)
		{
			Stop();
			return;
		}
		elapsed += dt;
		if (elapsed < delay)
			return;
		if (!started)
		{
			started = true;
			Capture();
			if (startDelegate != null)
				startDelegate(this);
			if (!running)
				return;
		}
		float t = elapsed - delay;
		Apply(t);
		if (t >= duration)
		{
			Stop();
			if (completedDelegate != null)
				completedDelegate(this);
		}
	}

	// Cancels the animation where it is; its completion delegate is not called.
	public void Stop()
	{
		if (!running)
			return;
		running = false;
		EZAnimator.Remove(this);
	}

	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		switch (type)
		{
			case EASING_TYPE.QuadraticIn: return (t, b, c, d) => { t /= d; return c * t * t + b; };
			case EASING_TYPE.QuadraticOut: return (t, b, c, d) => { t /= d; return -c * t * (t - 2f) + b; };
			case EASING_TYPE.QuadraticInOut: return (t, b, c, d) => { t /= d / 2f; if (t < 1f) return c / 2f * t * t + b; t -= 1f; return -c / 2f * (t * (t - 2f) - 1f) + b; };
			case EASING_TYPE.CubicIn: return (t, b, c, d) => { t /= d; return c * t * t * t + b; };
			case EASING_TYPE.CubicOut: return (t, b, c, d) => { t = t / d - 1f; return c * (t * t * t + 1f) + b; };
			case EASING_TYPE.CubicInOut: return (t, b, c, d) => { t /= d / 2f; if (t < 1f) return c / 2f * t * t * t + b; t -= 2f; return c / 2f * (t * t * t + 2f) + b; };
			case EASING_TYPE.SinusoidalIn: return (t, b, c, d) => -c * Mathf.Cos(t / d * (Mathf.PI / 2f)) + c + b;
			case EASING_TYPE.SinusoidalOut: return (t, b, c, d) => c * Mathf.Sin(t / d * (Mathf.PI / 2f)) + b;
			case EASING_TYPE.SinusoidalInOut: return (t, b, c, d) => -c / 2f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
			case EASING_TYPE.CircularIn: return (t, b, c, d) => { t /= d; return -c * (Mathf.Sqrt(1f - t * t) - 1f) + b; };
			case EASING_TYPE.CircularOut: return (t, b, c, d) => { t = t / d - 1f; return c * Mathf.Sqrt(1f - t * t) + b; };
			case EASING_TYPE.CircularInOut: return (t, b, c, d) => { t /= d / 2f; if (t < 1f) return -c / 2f * (Mathf.Sqrt(1f - t * t) - 1f) + b; t -= 2f; return c / 2f * (Mathf.Sqrt(1f - t * t) + 1f) + b; };
			case EASING_TYPE.ElasticIn: return (t, b, c, d) => Elastic(t / d, b, c, d, 0.3f, -1);
			case EASING_TYPE.ElasticOut: return (t, b, c, d) => Elastic(t / d, b, c, d, 0.3f, 1);
			case EASING_TYPE.ElasticInOut: return (t, b, c, d) => Elastic(t / d, b, c, d, 0.45f, 0);
			default: return (t, b, c, d) => c * t / d + b;
		}
	}

	// Spring easing: a sine wave of period p*d under an exponential envelope.
	// side -1: oscillates at the start, 1: at the end, 0: around the middle.
	static float Elastic(float u, float b, float c, float d, float period, int side)
	{
		if (u <= 0f) return b;
		if (u >= 1f) return b + c;
		float p = d * period, s = p / 4f, t = u * d;
		if (side < 0)
		{
			t -= d;
			return -(c * Mathf.Pow(2f, 10f * t / d) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p)) + b;
		}
		if (side > 0)
			return c * Mathf.Pow(2f, -10f * u) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p) + c + b;
		float h = u * 2f - 1f;
		float wave = Mathf.Sin((h * d - s) * (2f * Mathf.PI) / p);
		if (h < 0f)
			return -0.5f * c * Mathf.Pow(2f, 10f * h) * wave + b;
		return 0.5f * c * Mathf.Pow(2f, -10f * h) * wave + c + b;
	}
}

// Animates a GameObject's local scale.
public class AnimateScale : EZAnimation
{
	GameObject subject;
	Vector3 from, dest;

	internal override object Subject { get { return subject; } }
	protected override bool SubjectGone { get { return subject == null; } }
	protected override void Capture() { from = subject.transform.localScale; }
	protected override void Apply(float t)
	{
		subject.transform.localScale = new Vector3(Ease(t, from.x, dest.x), Ease(t, from.y, dest.y), Ease(t, from.z, dest.z));
	}

	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp) { return Do(sub, mode, dest, interp, defaultDuration, 0f, null, null); }
	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur) { return Do(sub, mode, dest, interp, dur, 0f, null, null); }
	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay) { return Do(sub, mode, dest, interp, dur, delay, null, null); }
	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate del) { return Do(sub, mode, dest, interp, dur, delay, null, del); }
	/// <summary>
	/// mode is ignored here, and the scale always runs from its current value to dest; EZ GUI's Do
	/// follows the mode it is given.
	/// </summary>
	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		AnimateScale a = new AnimateScale();
		a.subject = sub;
		a.dest = dest;
		a.Begin(interp, dur, delay, startDel, del);
		return a;
	}
}

// Animates a GameObject's local position.
public class AnimatePosition : EZAnimation
{
	GameObject subject;
	Vector3 from, dest;

	internal override object Subject { get { return subject; } }
	protected override bool SubjectGone { get { return subject == null; } }
	protected override void Capture() { from = subject.transform.localPosition; }
	protected override void Apply(float t)
	{
		subject.transform.localPosition = new Vector3(Ease(t, from.x, dest.x), Ease(t, from.y, dest.y), Ease(t, from.z, dest.z));
	}

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur) { return Do(sub, mode, dest, interp, dur, 0f, null, null); }
	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay) { return Do(sub, mode, dest, interp, dur, delay, null, null); }
	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate del) { return Do(sub, mode, dest, interp, dur, delay, null, del); }
	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		AnimatePosition a = new AnimatePosition();
		a.subject = sub;
		a.dest = dest;
		a.Begin(interp, dur, delay, startDel, del);
		return a;
	}
}

// Animates a material's colour (alpha included).
public class FadeMaterial : EZAnimation
{
	Material subject;
	Color from, dest;

	internal override object Subject { get { return subject; } }
	protected override bool SubjectGone { get { return subject == null; } }
	protected override void Capture() { from = subject.color; }
	protected override void Apply(float t)
	{
		subject.color = new Color(Ease(t, from.r, dest.r), Ease(t, from.g, dest.g), Ease(t, from.b, dest.b), Ease(t, from.a, dest.a));
	}

	public static FadeMaterial Do(Material sub, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay) { return Do(sub, mode, dest, interp, dur, delay, null, null); }
	public static FadeMaterial Do(Material sub, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		FadeMaterial a = new FadeMaterial();
		a.subject = sub;
		a.dest = dest;
		a.Begin(interp, dur, delay, startDel, del);
		return a;
	}
}

// Hidden object that advances every running animation and transition once per frame on real time.
// Created on demand and kept across scene loads.
public class EZAnimator : MonoBehaviour
{
	static EZAnimator s_instance;
	readonly List<EZAnimation> animations = new List<EZAnimation>();
	readonly List<EZTransition> transitions = new List<EZTransition>();
	float lastTime;

	public static EZAnimator instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("EZAnimator");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<EZAnimator>();
				s_instance.lastTime = Time.realtimeSinceStartup;
			}
			return s_instance;
		}
	}

	public static bool Exists()
	{
		return s_instance != null;
	}

	// Stops every running animation (no delegates are called).
	public static void TestStop()
	{
		if (s_instance == null)
			return;
		foreach (EZAnimation a in s_instance.animations.ToArray())
			a.Stop();
	}

	// Stops the animations whose subject is obj (or obj's GameObject when obj is a component).
	public void Stop(object obj)
	{
		Component c = obj as Component;
		object go = c != null ? (object)c.gameObject : obj;
		foreach (EZAnimation a in animations.ToArray())
			if (a.Subject == obj || a.Subject == go)
				a.Stop();
	}

	internal void Add(EZAnimation a) { animations.Add(a); }
	internal static void Remove(EZAnimation a) { if (s_instance != null) s_instance.animations.Remove(a); }
	internal void Add(EZTransition t) { if (!transitions.Contains(t)) transitions.Add(t); }
	internal static void Remove(EZTransition t) { if (s_instance != null) s_instance.transitions.Remove(t); }

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float dt = Mathf.Max(0f, now - lastTime);
		lastTime = now;
		foreach (EZAnimation a in animations.ToArray())
			if (a.running)
				a.Step(dt);
		foreach (EZTransition t in transitions.ToArray())
			t.End();
	}
}
