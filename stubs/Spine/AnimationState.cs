// Stands in for the Spine runtime (namespace Spine): AnimationState queues TrackEntry items per
// track. There is no skeleton data, so every animation lasts AnimationDuration seconds of the
// engine clock: a non-looping entry then fires Complete; a looping one plays on and never does.
// A queued entry starts once the one before it has played for its duration plus delay (or, with
// a positive delay, after delay seconds).
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal float trackTime;
        internal bool completed;

        public string AnimationName { get; internal set; }
        public bool Loop { get; internal set; }
        public float Delay { get; internal set; }

        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete()
        {
            if (Complete != null)
            {
                Complete(this);
            }
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public const float AnimationDuration = 1f;

        readonly Dictionary<int, List<TrackEntry>> tracks = new Dictionary<int, List<TrackEntry>>();

        List<TrackEntry> Track(int trackIndex)
        {
            List<TrackEntry> track;
            if (!tracks.TryGetValue(trackIndex, out track))
            {
                track = new List<TrackEntry>();
                tracks.Add(trackIndex, track);
            }
            return track;
        }

        /// <summary>Plays the animation at once, dropping what the track held or had queued.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var track = Track(trackIndex);
            track.Clear();
            var entry = new TrackEntry { AnimationName = animationName, Loop = loop };
            track.Add(entry);
            return entry;
        }

        /// <summary>Queues the animation after the track's last entry; on an empty track it starts after delay.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var track = Track(trackIndex);
            var entry = new TrackEntry { AnimationName = animationName, Loop = loop, Delay = delay };
            if (track.Count == 0)
            {
                entry.trackTime = -System.Math.Max(0f, delay);
            }
            track.Add(entry);
            return entry;
        }

        public void ClearTracks()
        {
            tracks.Clear();
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            List<TrackEntry> track;
            return tracks.TryGetValue(trackIndex, out track) && track.Count > 0 ? track[0] : null;
        }

        /// <summary>Advances every track; Complete handlers may change the tracks meanwhile.</summary>
        public void Update(float delta)
        {
            foreach (var trackIndex in new List<int>(tracks.Keys))
            {
                var current = GetCurrent(trackIndex);
                if (current == null)
                {
                    continue;
                }
                current.trackTime += delta;
                // An entry plays at most its duration per step, so a long step passes through each.
                for (int guard = 0; guard < 100 && current != null; guard++)
                {
                    if (!current.Loop && !current.completed && current.trackTime >= AnimationDuration)
                    {
                        current.completed = true;
                        current.OnComplete();
                    }
                    var track = Track(trackIndex);
                    if (track.Count < 2 || track[0] != current)
                    {
                        break;
                    }
                    var next = track[1];
                    float start = next.Delay > 0f ? next.Delay : AnimationDuration + next.Delay;
                    if (current.trackTime < start)
                    {
                        break;
                    }
                    next.trackTime = current.trackTime - start;
                    track.RemoveAt(0);
                    current = next;
                }
            }
        }
    }
}
