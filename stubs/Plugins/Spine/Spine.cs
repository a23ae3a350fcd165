// Stand-in for the Spine runtime (spine-csharp): animation data and an AnimationState that plays named animations of a fixed default length on tracks and raises Start/Complete/End/Event.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        public string name;
        public string Name => name;
        public EventData(string name) { this.name = name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public float Time { get; }
        public string String { get; set; }
        public int Int { get; set; }
        public Event(float time, EventData data) { Time = time; Data = data; }
    }

    public interface Timeline { }

    public class EventTimeline : Timeline
    {
        /// <summary>
        /// Always empty here, so no animation carries keyed events and the Event handlers of
        /// AnimationState and TrackEntry are never invoked; Spine fires them from the event
        /// timelines of loaded animations.
        /// </summary>
        public Event[] Events { get; } = new Event[0];
        public int FrameCount => Events.Length;
    }

    public class Animation
    {
        // Length given to an animation that no skeleton data describes (no asset is loaded here).
        public static float DefaultDuration = 1f;
        public string name;
        public string Name => name;
        public float Duration { get; set; }
        public List<Timeline> Timelines { get; } = new List<Timeline>();
        public Animation(string name, float duration) { this.name = name; Duration = duration; }
    }

    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();
        public Animation FindAnimation(string animationName) => Animations.Find(a => a.name == animationName);
        internal Animation FindOrAdd(string animationName)
        {
            var a = FindAnimation(animationName);
            // A name the skeleton data lacks gets a new animation of Animation.DefaultDuration
            // here, so SetAnimation and AddAnimation by name always succeed; spine-csharp throws
            // ArgumentException for an unknown animation name.
            if (a == null) Animations.Add(a = new Animation(animationName, Animation.DefaultDuration));
            return a;
        }
    }

    public class AnimationStateData
    {
        public SkeletonData skeletonData;
        public SkeletonData SkeletonData => skeletonData;
        /// <summary>
        /// Never read here: a queued or replacing entry takes over at once with no crossfade,
        /// whereas Spine mixes from the old animation to the new one over this many seconds by
        /// default.
        /// </summary>
        public float DefaultMix { get; set; }
        public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; }
        public float R = 1, G = 1, B = 1, A = 1;
        public string SkinName { get; private set; }
        public Skeleton(SkeletonData data) { Data = data; }
        /// <summary>
        /// Any name is accepted and only stored here; spine-csharp looks the skin up in the
        /// skeleton data and throws ArgumentException when it is not found.
        /// </summary>
        public void SetSkin(string skinName) { SkinName = skinName; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        public TrackEntry Next { get; internal set; }
        public float AnimationEnd => Animation.Duration;
        public bool IsComplete => TrackTime >= AnimationEnd;
        public event AnimationState.TrackEntryDelegate Start, End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;
        internal void OnStart() => Start?.Invoke(this);
        internal void OnEnd() => End?.Invoke(this);
        internal void OnComplete() => Complete?.Invoke(this);
        public override string ToString() => Animation == null ? "<none>" : Animation.name;
    }

    // Tracks hold a current entry and a queue (Next). A non-looping entry with nothing queued is
    // cleared when it reaches its end, so End follows Complete (as the game's callers expect).
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        public AnimationStateData Data { get; }
        public float TimeScale { get; set; } = 1f;
        public AnimationState(AnimationStateData data) { Data = data; }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            SetAnimation(trackIndex, Data.skeletonData.FindOrAdd(animationName), loop);

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var entry = new TrackEntry { Animation = animation, TrackIndex = trackIndex, Loop = loop };
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { Animation = Data.skeletonData.FindOrAdd(animationName), TrackIndex = trackIndex, Loop = loop };
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = delay;
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.Next != null) last = last.Next;
            if (delay <= 0)
            {
                float d = last.AnimationEnd;
                delay += last.Loop && d > 0 ? d * (1 + (int)(last.TrackTime / d)) : d;
            }
            entry.Delay = delay;
            last.Next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            tracks[trackIndex] = null;
            current.Next = null;
            FireEnd(current);
        }

        void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index) tracks.Add(null);
            var old = tracks[index];
            tracks[index] = entry;
            if (old != null) { old.Next = null; FireEnd(old); }
            entry.OnStart();
            Start?.Invoke(entry);
        }

        void FireEnd(TrackEntry e) { e.OnEnd(); End?.Invoke(e); }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                var current = tracks[i];
                if (current == null) continue;
                float d = delta * current.TimeScale;
                if (current.Delay > 0)
                {
                    current.Delay -= d;
                    if (current.Delay > 0) continue;
                    d = -current.Delay;
                    current.Delay = 0;
                }
                float last = current.TrackTime, end = current.AnimationEnd;
                current.TrackTime += d;
                bool completed = end <= 0 ? last == 0 && d > 0
                    : current.Loop ? (int)(last / end) < (int)(current.TrackTime / end)
                    : last < end && current.TrackTime >= end;
                if (completed) { current.OnComplete(); Complete?.Invoke(current); }
                if (tracks[i] != current) continue;
                var next = current.Next;
                if (next != null)
                {
                    if (current.TrackTime >= next.Delay)
                    {
                        float over = current.TrackTime - next.Delay;
                        next.Delay = 0;
                        SetCurrent(i, next);
                        next.TrackTime = over;
                    }
                }
                else if (!current.Loop && current.TrackTime >= end)
                {
                    // Spine keeps such an entry current, holding its last pose and firing no End,
                    // until the track is cleared or replaced.
                    ClearTrack(i);
                }
            }
        }
    }
}
