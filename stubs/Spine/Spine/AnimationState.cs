// Stand-in for Spine's AnimationState, AnimationStateData and TrackEntry: tracks, queues and the Start/End/Complete/Event callbacks, with time but no posing.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class AnimationStateData
	{
		public AnimationStateData(SkeletonData skeletonData)
		{
			if (skeletonData == null) throw new ArgumentNullException("skeletonData");
			SkeletonData = skeletonData;
		}

		public SkeletonData SkeletonData { get; private set; }
		public float DefaultMix { get; set; }
	}

	/// <summary>
	/// One animation on a track, current or queued.
	/// </summary>
	public class TrackEntry
	{
		internal TrackEntry(int trackIndex, Animation animation, bool loop)
		{
			TrackIndex = trackIndex;
			Animation = animation;
			Loop = loop;
			EndTime = animation.Duration;
			TimeScale = 1f;
		}

		public int TrackIndex { get; private set; }
		public Animation Animation { get; private set; }
		public bool Loop { get; set; }

		/// <summary>For a queued entry: the time on the entry before it at which this one starts.</summary>
		public float Delay { get; set; }

		/// <summary>Seconds played so far; below zero while a delayed first entry waits.</summary>
		public float Time { get; set; }

		/// <summary>When one run through the animation is over (its duration).</summary>
		public float EndTime { get; set; }

		public float TimeScale { get; set; }
		public float Mix { get; set; }

		/// <summary>The entry queued to follow this one, if any.</summary>
		public TrackEntry Next { get; internal set; }

		public bool IsComplete { get { return Time >= EndTime; } }

		public override string ToString() { return Animation.Name; }
	}

	/// <summary>
	/// Remembers what is played on each track. Time moves only through Update (which the skeleton
	/// component calls every frame): a non-looping entry raises Complete once its duration has
	/// passed, a queued entry takes over when its start time comes, and a non-looping entry with
	/// nothing after it then leaves its track (raising End). Nothing is posed.
	/// </summary>
	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		readonly AnimationStateData mData;
		readonly List<TrackEntry> mTracks = new List<TrackEntry>();

		public AnimationState(AnimationStateData data)
		{
			if (data == null) throw new ArgumentNullException("data");
			mData = data;
			TimeScale = 1f;
		}

		public AnimationStateData Data { get { return mData; } }
		public float TimeScale { get; set; }

		/// <summary>The current entries by track index (null where a track is empty).</summary>
		public IList<TrackEntry> Tracks { get { return mTracks.AsReadOnly(); } }

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex >= 0 && trackIndex < mTracks.Count ? mTracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return SetAnimation(trackIndex, mData.SkeletonData.FindAnimation(animationName), loop);
		}

		/// <summary>Plays the animation now, dropping whatever the track played or had queued.</summary>
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null) throw new ArgumentNullException("animation");
			TrackEntry current = GetCurrent(trackIndex);
			if (current != null) current.Next = null;
			TrackEntry entry = new TrackEntry(trackIndex, animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			return AddAnimation(trackIndex, mData.SkeletonData.FindAnimation(animationName), loop, delay);
		}

		/// <summary>
		/// Queues the animation after the last entry of the track. A delay above zero is the time
		/// on that entry when this one starts; zero or less counts from that entry's end (so 0 means
		/// "right after it"). On an empty track the animation starts at once, or after the delay.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			if (animation == null) throw new ArgumentNullException("animation");
			TrackEntry entry = new TrackEntry(trackIndex, animation, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				entry.Delay = delay > 0f ? delay : 0f;
				entry.Time = -entry.Delay;
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.Next != null) last = last.Next;
			entry.Delay = delay > 0f ? delay : last.EndTime + delay;
			last.Next = entry;
			return entry;
		}

		/// <summary>Empties the track; its current entry ends (End is raised).</summary>
		public void ClearTrack(int trackIndex)
		{
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			mTracks[trackIndex] = null;
			current.Next = null;
			RaiseEnd(trackIndex);
		}

		public void ClearTracks()
		{
			for (int i = 0; i < mTracks.Count; i++) ClearTrack(i);
		}

		/// <summary>Moves every track on by delta seconds (times TimeScale and the entry's own TimeScale).</summary>
		public void Update(float delta)
		{
			for (int i = 0; i < mTracks.Count; i++)
			{
				TrackEntry entry = mTracks[i];
				if (entry == null) continue;

				float before = entry.Time;
				float after = before + delta * TimeScale * entry.TimeScale;
				entry.Time = after;

				if (entry.EndTime > 0f && after > 0f)
				{
					if (entry.Loop)
					{
						int loopsBefore = before <= 0f ? 0 : (int)(before / entry.EndTime);
						int loopsAfter = (int)(after / entry.EndTime);
						if (loopsAfter > loopsBefore) RaiseComplete(i, loopsAfter);
					}
					else if (before < entry.EndTime && after >= entry.EndTime)
					{
						RaiseComplete(i, 1);
					}
				}
				// A callback may have changed the track; then this entry is done with.
				if (GetCurrent(i) != entry) continue;

				TrackEntry next = entry.Next;
				if (next != null)
				{
					if (entry.Time >= next.Delay)
					{
						next.Time = entry.Time - next.Delay;
						SetCurrent(i, next);
					}
				}
				else if (!entry.Loop && entry.Time >= entry.EndTime)
				{
					ClearTrack(i);
				}
			}
		}

		/// <summary>
		/// Raises a user event on a track, the way a keyed event in an animation would. Nothing in
		/// the stand-in keys events, so only a host or a test calls this.
		/// </summary>
		public void RaiseEvent(int trackIndex, Event e)
		{
			EventDelegate handler = Event;
			if (handler != null) handler(this, trackIndex, e);
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (mTracks.Count <= trackIndex) mTracks.Add(null);
			TrackEntry old = mTracks[trackIndex];
			mTracks[trackIndex] = entry;
			if (old != null) RaiseEnd(trackIndex);
			// An End handler may already have put something else on the track.
			if (mTracks.Count > trackIndex && mTracks[trackIndex] == entry)
			{
				StartEndDelegate handler = Start;
				if (handler != null) handler(this, trackIndex);
			}
		}

		void RaiseEnd(int trackIndex)
		{
			StartEndDelegate handler = End;
			if (handler != null) handler(this, trackIndex);
		}

		void RaiseComplete(int trackIndex, int loopCount)
		{
			CompleteDelegate handler = Complete;
			if (handler != null) handler(this, trackIndex, loopCount);
		}

		public override string ToString()
		{
			List<string> names = new List<string>();
			foreach (TrackEntry entry in mTracks) names.Add(entry == null ? "<none>" : entry.Animation.Name);
			return string.Join(", ", names);
		}
	}
}
