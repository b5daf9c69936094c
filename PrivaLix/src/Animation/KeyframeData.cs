using System;
using System.Collections.Generic;

namespace PrivaLix.Animation
{
    // data exposing the keyframes for a sequence
    public abstract class KeyframeData<T>
    {
        /// <summary>
        /// Kept sorted by Seconds through AddKeyframes; adding directly to this list skips that
        /// sort.
        /// </summary>
        public List<Keyframe<T>> Keyframes;
        public KeyframeInterpolator Interpolator;
        public SequenceLoopType LoopType;

        /// <summary>
        /// searchStartIndex must be a valid index into Keyframes; lookup begins there instead of at
        /// the first keyframe.
        /// </summary>
        public abstract T GetCurrentValue(int searchStartIndex, float currentSeconds);

        public KeyframeData()
        {
            Keyframes = new List<Keyframe<T>>(0);
            Interpolator = KeyframeInterpolator.None;
        }

        public KeyframeData(int initialCapacity)
        {
            Keyframes = new List<Keyframe<T>>(initialCapacity);
            Interpolator = KeyframeInterpolator.None;
        }

        public KeyframeData(List<Keyframe<T>> keyframes)
        {
            Keyframes = new List<Keyframe<T>>(keyframes.Count);
            AddKeyframes(keyframes);
            Interpolator = KeyframeInterpolator.None;
        }

        public KeyframeData(List<Keyframe<T>> keyframes, KeyframeInterpolator interpolator)
        {
            Keyframes = new List<Keyframe<T>>(keyframes.Count);
            AddKeyframes(keyframes);
            Interpolator = interpolator;
        }

        /// <summary>
        /// Number of keyframes in this data
        /// </summary>
        public int Count { get { return Keyframes.Count; } }

        /// <summary>
        /// Method for adding keyframes to the list.
        /// </summary>
        /// <param name="keyframes"></param>
        public void AddKeyframes(List<Keyframe<T>> keyframes)
        {
            // Sorting after each batch keeps lookups correct whatever order the keyframes were
            // supplied in.
            Keyframes.AddRange(keyframes);

            // make sure it's sorted
            Keyframes.Sort(CompareKeyframes);
        }

        public Keyframe<T> GetKeyframe(int index)
        {
            return Keyframes[index];
        }

        /// <summary>
        /// Returns the current and next keyframe being played, if any.
        /// The nextFrame passed out will equal currentFrame if currentFrame is the last keyframe.
        /// </summary>
        /// <param name="searchStartIndex"></param>
        /// <param name="currentSeconds"></param>
        /// <param name="currentFrame"></param>
        /// <param name="nextFrame"></param>
        protected void GetCurrentAndNextKeyframe(int searchStartIndex, float currentSeconds, out Keyframe<T> currentFrame, out Keyframe<T>? nextFrame)
        {
            // With no keyframe at or before currentSeconds from this index, the start keyframe is
            // still returned as current.
            currentFrame = Keyframes[searchStartIndex];
            nextFrame = null;
            
            // start frame search from the provided entry point
            for (int i = searchStartIndex; i < Keyframes.Count; ++i)
            {
                // The first keyframe strictly after the time is the next; one exactly at the time
                // counts as current. Frames at 0, 1 and 2 with time 1 give current 1 and next 2.
                if (Keyframes[i].Seconds > currentSeconds)
                {
                    // do not update the currentFrame when we find the next one
                    nextFrame = Keyframes[i];
                    break;
                }

                // only update the currentFrame when we know the nextFrame is at least valid
                currentFrame = Keyframes[i];
            }

            // nextFrame is either equal to currentFrame or contains a keyframe with larger seconds value
            if (!nextFrame.HasValue)
                nextFrame = currentFrame;
        }

        /// <summary>
        /// Utility for Comparing lhs and rhs keyframes by sorting in ascending order for the "Seconds" value
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        private static int CompareKeyframes(Keyframe<T> a, Keyframe<T> b)
        {
            // List.Sort is not stable, so keyframes with equal Seconds may end up in either order.
            return a.Seconds.CompareTo(b.Seconds);
        }
    }
}
