// Stand-in for the Spine runtime: animation tracks that complete after their time on the frame loop.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public string AnimationName { get; internal set; }
        public bool Loop { get; internal set; }
        public float TrackTime { get; internal set; }
        public float AnimationEnd { get; internal set; }

        public event TrackEntryDelegate Complete;

        internal void RaiseComplete()
        {
            Complete?.Invoke(this);
        }
    }

    // Without skeleton data every animation lasts DefaultDuration seconds.
    public class AnimationState
    {
        public static float DefaultDuration = 1f;

        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();
        private bool _running;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any animation name is accepted and lasts DefaultDuration seconds here; the Spine
            // runtime throws for a name that is not in the skeleton data.
            TrackEntry entry = new TrackEntry
            {
                TrackIndex = trackIndex,
                AnimationName = animationName,
                Loop = loop,
                AnimationEnd = DefaultDuration
            };
            _tracks[trackIndex] = entry;
            if (!_running)
            {
                _running = true;
                Engine.OnUpdate += Update;
            }
            return entry;
        }

        private void Update()
        {
            foreach (TrackEntry entry in new List<TrackEntry>(_tracks.Values))
            {
                float before = entry.TrackTime;
                entry.TrackTime += Time.deltaTime;
                if (entry.AnimationEnd <= 0f || (int)(entry.TrackTime / entry.AnimationEnd) <= (int)(before / entry.AnimationEnd))
                {
                    continue;
                }
                if (!entry.Loop && _tracks.TryGetValue(entry.TrackIndex, out TrackEntry current) && current == entry)
                {
                    // A non-looping entry leaves its track once it completes here; in the Spine
                    // runtime it stays on the track, holding its last pose, until it is replaced
                    // or cleared.
                    _tracks.Remove(entry.TrackIndex);
                }
                entry.RaiseComplete();
            }
            if (_tracks.Count == 0)
            {
                _running = false;
                Engine.OnUpdate -= Update;
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        // Kept outside the component's fields so a clone never shares the original's tracks.
        private static readonly ConditionalWeakTable<SkeletonAnimation, Spine.AnimationState> _states = new ConditionalWeakTable<SkeletonAnimation, Spine.AnimationState>();

        public Spine.AnimationState AnimationState
        {
            get { return _states.GetValue(this, _ => new Spine.AnimationState()); }
        }
    }
}
