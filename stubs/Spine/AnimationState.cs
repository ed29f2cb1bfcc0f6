// Stand-in for the Spine runtime's Spine.AnimationState and TrackEntry: tracks of animations that play for their length with the loop, raise Start, Event, Complete (each loop for looped ones) and End, and go on to the animations queued after them.
using System;
using System.Collections.Generic;

namespace Spine
{
	public delegate void StartEndDelegate(AnimationState state, int trackIndex);
	public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
	public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
	public delegate void TrackEntryDelegate(TrackEntry entry);

	public class StartEndArgs : EventArgs
	{
		public StartEndArgs(int trackIndex) { TrackIndex = trackIndex; }
		public int TrackIndex { get; private set; }
	}

	public class CompleteArgs : EventArgs
	{
		public CompleteArgs(int trackIndex, int loopCount) { TrackIndex = trackIndex; LoopCount = loopCount; }
		public int TrackIndex { get; private set; }
		public int LoopCount { get; private set; }
	}

	public class EventTriggeredArgs : EventArgs
	{
		public EventTriggeredArgs(int trackIndex, Event e) { TrackIndex = trackIndex; Event = e; }
		public int TrackIndex { get; private set; }
		public Event Event { get; private set; }
	}

	/// <summary>
	/// The handlers of one animation event. Callers attach handlers of the older
	/// (sender, EventArgs) form and of the (state, trackIndex, ...) form to the same event, so
	/// the event is a list that accepts both with += and -=.
	/// </summary>
	public abstract class SpineEventHook
	{
		internal readonly List<Delegate> handlers = new List<Delegate>();

		internal void Add(Delegate d) { if (d != null) handlers.Add(d); }
		internal void Remove(Delegate d)
		{
			if (d == null) return;
			int i = handlers.LastIndexOf(d);
			if (i >= 0) handlers.RemoveAt(i);
		}
		internal Delegate[] Snapshot() { return handlers.ToArray(); }
	}

	public sealed class StartEndEvent : SpineEventHook
	{
		public static StartEndEvent operator +(StartEndEvent h, StartEndDelegate d) { h = h ?? new StartEndEvent(); h.Add(d); return h; }
		public static StartEndEvent operator -(StartEndEvent h, StartEndDelegate d) { if (h != null) h.Remove(d); return h; }
		public static StartEndEvent operator +(StartEndEvent h, EventHandler<StartEndArgs> d) { h = h ?? new StartEndEvent(); h.Add(d); return h; }
		public static StartEndEvent operator -(StartEndEvent h, EventHandler<StartEndArgs> d) { if (h != null) h.Remove(d); return h; }
		public static StartEndEvent operator +(StartEndEvent h, TrackEntryDelegate d) { h = h ?? new StartEndEvent(); h.Add(d); return h; }
		public static StartEndEvent operator -(StartEndEvent h, TrackEntryDelegate d) { if (h != null) h.Remove(d); return h; }

		internal void Raise(AnimationState state, TrackEntry entry)
		{
			foreach (Delegate d in Snapshot())
			{
				if (d is StartEndDelegate a) a(state, entry.trackIndex);
				else if (d is EventHandler<StartEndArgs> b) b(state, new StartEndArgs(entry.trackIndex));
				else if (d is TrackEntryDelegate c) c(entry);
			}
		}
	}

	public sealed class CompleteEvent : SpineEventHook
	{
		public static CompleteEvent operator +(CompleteEvent h, CompleteDelegate d) { h = h ?? new CompleteEvent(); h.Add(d); return h; }
		public static CompleteEvent operator -(CompleteEvent h, CompleteDelegate d) { if (h != null) h.Remove(d); return h; }
		public static CompleteEvent operator +(CompleteEvent h, EventHandler<CompleteArgs> d) { h = h ?? new CompleteEvent(); h.Add(d); return h; }
		public static CompleteEvent operator -(CompleteEvent h, EventHandler<CompleteArgs> d) { if (h != null) h.Remove(d); return h; }
		public static CompleteEvent operator +(CompleteEvent h, TrackEntryDelegate d) { h = h ?? new CompleteEvent(); h.Add(d); return h; }
		public static CompleteEvent operator -(CompleteEvent h, TrackEntryDelegate d) { if (h != null) h.Remove(d); return h; }

		internal void Raise(AnimationState state, TrackEntry entry, int loopCount)
		{
			foreach (Delegate d in Snapshot())
			{
				if (d is CompleteDelegate a) a(state, entry.trackIndex, loopCount);
				else if (d is EventHandler<CompleteArgs> b) b(state, new CompleteArgs(entry.trackIndex, loopCount));
				else if (d is TrackEntryDelegate c) c(entry);
			}
		}
	}

	public sealed class AnimationEventEvent : SpineEventHook
	{
		public static AnimationEventEvent operator +(AnimationEventEvent h, EventDelegate d) { h = h ?? new AnimationEventEvent(); h.Add(d); return h; }
		public static AnimationEventEvent operator -(AnimationEventEvent h, EventDelegate d) { if (h != null) h.Remove(d); return h; }
		public static AnimationEventEvent operator +(AnimationEventEvent h, EventHandler<EventTriggeredArgs> d) { h = h ?? new AnimationEventEvent(); h.Add(d); return h; }
		public static AnimationEventEvent operator -(AnimationEventEvent h, EventHandler<EventTriggeredArgs> d) { if (h != null) h.Remove(d); return h; }

		internal void Raise(AnimationState state, TrackEntry entry, Event e)
		{
			foreach (Delegate d in Snapshot())
			{
				if (d is EventDelegate a) a(state, entry.trackIndex, e);
				else if (d is EventHandler<EventTriggeredArgs> b) b(state, new EventTriggeredArgs(entry.trackIndex, e));
			}
		}
	}

	public class AnimationStateData
	{
		public SkeletonData skeletonData;
		public float defaultMix;

		public AnimationStateData(SkeletonData skeletonData)
		{
			if (skeletonData == null) throw new ArgumentNullException("skeletonData");
			this.skeletonData = skeletonData;
		}

		/// <summary>
		/// Every pair of animations gets defaultMix here. Spine's AnimationStateData first looks
		/// the pair up among the mixes set with SetMix, and only falls back to defaultMix when none
		/// was set.
		/// </summary>
		public float GetMix(Animation from, Animation to)
		{
			return defaultMix;
		}
	}

	public class TrackEntry
	{
		internal TrackEntry next;
		internal int trackIndex;
		internal bool ended;
		public Animation animation;
		public bool loop;
		public float delay, time, lastTime = -1f, endTime, timeScale = 1f, mix = 1f;
		internal int completedLoops;

		public StartEndEvent Start = new StartEndEvent();
		public StartEndEvent End = new StartEndEvent();
		public CompleteEvent Complete = new CompleteEvent();
		public AnimationEventEvent Event = new AnimationEventEvent();

		public Animation Animation { get { return animation; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		public override string ToString() { return animation == null ? "<none>" : animation.name; }
	}

	public class AnimationState
	{
		readonly AnimationStateData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		readonly List<Event> events = new List<Event>();
		public float timeScale = 1f;

		public StartEndEvent Start = new StartEndEvent();
		public StartEndEvent End = new StartEndEvent();
		public CompleteEvent Complete = new CompleteEvent();
		public AnimationEventEvent Event = new AnimationEventEvent();

		public AnimationState(AnimationStateData data)
		{
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
		}

		/// <summary>Advances every track by <paramref name="delta"/> seconds (scaled by the state's and the entry's time scale).</summary>
		public void Update(float delta)
		{
			delta *= timeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry current = tracks[i];
				if (current == null) continue;
				float before = current.time;
				current.time += delta * current.timeScale;
				RaiseCompletes(current, before);
				if (tracks.Count <= i || tracks[i] != current) continue; // a handler changed the track
				TrackEntry next = current.next;
				if (next != null)
				{
					// The queued delay counts from the start of the entry it follows.
					if (current.time >= next.delay)
					{
						float carry = current.time - next.delay;
						SetCurrent(i, next);
						if (tracks.Count > i && tracks[i] == next) next.time += carry;
					}
				}
				else if (!current.loop && current.time >= current.endTime)
				{
					ClearTrack(i);
				}
			}
		}

		void RaiseCompletes(TrackEntry entry, float before)
		{
			float end = entry.endTime;
			if (entry.time < 0f) return;
			int loops;
			if (end <= 0f) loops = entry.completedLoops == 0 ? 1 : 0;
			else if (entry.loop) loops = (int)Math.Floor(entry.time / end) - entry.completedLoops;
			else loops = entry.completedLoops == 0 && entry.time >= end ? 1 : 0;
			if (!entry.loop && entry.completedLoops > 0) loops = 0;
			for (int n = 0; n < loops; n++)
			{
				entry.completedLoops++;
				int count = entry.completedLoops;
				entry.Complete.Raise(this, entry, count);
				Complete.Raise(this, entry, count);
				if (entry.trackIndex >= tracks.Count || tracks[entry.trackIndex] != entry) return;
			}
		}

		/// <summary>Poses the skeleton by the current animation of each track and raises the key events passed since the last apply.</summary>
		public void Apply(Skeleton skeleton)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry current = tracks[i];
				if (current == null) continue;
				events.Clear();
				float time = current.time;
				float lastTime = current.lastTime;
				bool loop = current.loop;
				if (!loop && time > current.endTime) time = current.endTime;
				// Only the current entry poses the skeleton, weighted by its own mix value. Spine
				// also applies the entry it replaced and crossfades from it, which this stub never
				// does.
				current.animation.Mix(skeleton, lastTime, time, loop, events, current.mix);
				current.lastTime = current.time;
				foreach (Event e in events)
				{
					current.Event.Raise(this, current, e);
					Event.Raise(this, current, e);
				}
			}
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
			tracks.Clear();
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex < 0 || trackIndex >= tracks.Count) return;
			TrackEntry current = tracks[trackIndex];
			if (current == null) return;
			tracks[trackIndex] = null;
			current.next = null;
			RaiseEnd(current);
		}

		void RaiseEnd(TrackEntry entry)
		{
			if (entry.ended) return;
			entry.ended = true;
			entry.End.Raise(this, entry);
			End.Raise(this, entry);
		}

		TrackEntry ExpandToIndex(int index)
		{
			if (index < 0) throw new ArgumentOutOfRangeException("index");
			while (tracks.Count <= index) tracks.Add(null);
			return tracks[index];
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			TrackEntry current = ExpandToIndex(index);
			// The replaced entry is dropped outright. Spine keeps it as the previous entry of the
			// new one, so that Apply can crossfade between them for the GetMix duration.
			tracks[index] = entry;
			if (current != null && current != entry)
			{
				current.next = null;
				RaiseEnd(current);
			}
			if (tracks[index] != entry) return; // an End handler replaced it
			entry.Start.Raise(this, entry);
			Start.Raise(this, entry);
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return SetAnimation(trackIndex, data.skeletonData.FindOrAddAnimation(animationName), loop);
		}

		/// <summary>Plays the animation on the track at once, ending the current one and dropping the queued ones.</summary>
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null) throw new ArgumentNullException("animation");
			TrackEntry current = ExpandToIndex(trackIndex);
			if (current != null) current.next = null;
			TrackEntry entry = NewEntry(trackIndex, animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			return AddAnimation(trackIndex, data.skeletonData.FindOrAddAnimation(animationName), loop, delay);
		}

		/// <summary>
		/// Queues the animation after the last one of the track. A delay of 0 or less counts from
		/// the end of that one; on an empty track the animation starts at once (after a positive delay).
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			if (animation == null) throw new ArgumentNullException("animation");
			TrackEntry entry = NewEntry(trackIndex, animation, loop);
			TrackEntry last = ExpandToIndex(trackIndex);
			if (last != null)
			{
				while (last.next != null) last = last.next;
				if (delay <= 0f) delay += last.endTime - data.GetMix(last.animation, animation);
				if (delay < 0f) delay = 0f;
				entry.delay = delay;
				last.next = entry;
			}
			else
			{
				entry.delay = delay > 0f ? delay : 0f;
				entry.time = -entry.delay;
				SetCurrent(trackIndex, entry);
			}
			return entry;
		}

		TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
		{
			TrackEntry entry = new TrackEntry();
			entry.trackIndex = trackIndex;
			entry.animation = animation;
			entry.loop = loop;
			entry.endTime = animation.duration;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			if (trackIndex < 0 || trackIndex >= tracks.Count) return null;
			return tracks[trackIndex];
		}

		public override string ToString()
		{
			var names = new List<string>();
			foreach (TrackEntry e in tracks) if (e != null) names.Add(e.ToString());
			return names.Count == 0 ? "<none>" : string.Join(", ", names);
		}
	}
}
