// Stand-in for Unity's legacy Animation: clips by name, timed in game time by their lengths; nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		// Host side: a clip of the given length in seconds.
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; internal set; }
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

		internal AnimationState(Animation owner, AnimationClip clip, string name) { this.owner = owner; this.clip = clip; this.name = name; }
		internal AnimationState CopyFor(Animation other) { var s = (AnimationState)MemberwiseClone(); s.owner = other; return s; }

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float length { get { return clip ? clip.length : 0f; } }

		// The clock runs only while the state plays; the state stops (and rewinds) at its end.
		void Settle()
		{
			if (!on) return;
			float t = baseTime + (Time.timeValue - baseClock) * spd;
			baseTime = t; baseClock = Time.timeValue;
			if (spd >= 0f ? t >= length : t <= 0f) { on = false; baseTime = 0f; }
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

		// Host side (and Unity's own): adds a clip under a name; the first clip added becomes the default clip.
		public void AddClip(AnimationClip clip, string newName)
		{
			States.RemoveAll(s => s.name == newName);
			States.Add(new AnimationState(this, clip, newName));
			if (!this.clip) this.clip = clip;
		}

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
		public AnimationClip GetClip(string name) { var s = this[name]; return s != null ? s.clip : null; }

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }

		public bool Play() { return clip ? Play(clip.name) : false; }
		public bool Play(string animation)
		{
			var target = this[animation];
			if (target == null) return false;
			foreach (var s in States) if (s != target && s.enabled) { s.enabled = false; s.time = 0f; }
			if (!target.enabled) { target.time = target.speed < 0f ? target.length : 0f; target.enabled = true; }
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }

		public void Stop() { foreach (var s in States) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (var s in States) s.time = 0f; }

		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
	}
}
