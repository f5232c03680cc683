// Stand-in for Unity's legacy Animation: clips by name, timed in game time by their lengths; nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }
		// Host side: a clip of the given length in seconds.
		public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default) { this.name = name; this.length = length; this.wrapMode = wrapMode; }
		public float length { get; internal set; }
		public WrapMode wrapMode { get; set; }
	}

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference exists) { return !ReferenceEquals(exists, null); }
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation owner;
		float baseTime, baseClock, spd = 1f;
		bool on;

		internal AnimationState(Animation owner, AnimationClip clip, string name) { this.owner = owner; this.clip = clip; this.name = name; wrapMode = clip.wrapMode; }
		internal AnimationState CopyFor(Animation other) { var s = (AnimationState)MemberwiseClone(); s.owner = other; return s; }

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public WrapMode wrapMode { get; set; }
		public float weight { get; set; }
		public float length { get { return clip ? clip.length : 0f; } }
		bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever; } }

		// The clock runs only while the state plays; a non-looping state stops (and rewinds) at its end.
		void Settle()
		{
			if (!on) return;
			float t = baseTime + (Time.timeValue - baseClock) * spd;
			baseTime = t; baseClock = Time.timeValue;
			if (!Loops && (spd >= 0f ? t >= length : t <= 0f)) { on = false; baseTime = 0f; }
		}

		public bool enabled { get { Settle(); return on; } set { Settle(); on = value; baseClock = Time.timeValue; } }
		public float time { get { Settle(); return baseTime; } set { Settle(); baseTime = value; baseClock = Time.timeValue; } }
		public float speed { get { return spd; } set { Settle(); spd = value; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> list = new List<AnimationState>();

		// Instantiate copies fields: a clone gets its own states here.
		List<AnimationState> States
		{
			get
			{
				if (list.Count > 0 && list[0].owner != this) list = list.ConvertAll(s => s.CopyFor(this));
				return list;
			}
		}

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; }
		public WrapMode wrapMode { get; set; }

		// Host side (and Unity's own): adds a clip under a name; the first clip added becomes the default clip.
		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			States.Add(new AnimationState(this, clip, newName));
			if (!this.clip) this.clip = clip;
		}

		public void RemoveClip(string clipName) { States.RemoveAll(s => s.name == clipName); }
		public int GetClipCount() { return States.Count; }

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
		public AnimationClip GetClip(string name) { var s = this[name]; return s != null ? s.clip : null; }

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip ? Play(clip.name) : false; }
		public bool Play(string animation)
		{
			var target = this[animation];
			if (target == null) return false;
			foreach (var s in States) if (s != target && s.enabled) { s.enabled = false; s.time = 0f; }
			if (!target.enabled) { target.time = target.speed < 0f ? target.length : 0f; target.enabled = true; }
			target.weight = 1f;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop() { foreach (var s in States) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (var s in States) s.time = 0f; }
		public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0f; }

		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
	}
}
