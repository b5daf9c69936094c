/*
 * Keyframe data for actor states. The value at a given time is the last keyframe reached, with no
 * blending between states.
 */
using System.Collections.Generic;

namespace PrivaLix.Animation
{
    // data containing the keyframes for an ActorState sequence
    public class KeyframeDataActorState : KeyframeData<Actor.ActorState>
    {
        public KeyframeDataActorState(int initialCapacity) : base(initialCapacity) { }
        public KeyframeDataActorState(List<Keyframe<Actor.ActorState>> keyframes) : base(keyframes) { }
        public KeyframeDataActorState(List<Keyframe<Actor.ActorState>> keyframes, KeyframeInterpolator interpolator) : base(keyframes, interpolator) { }

        public override Actor.ActorState GetCurrentValue(int searchStartIndex, float currentSeconds)
        {
            Keyframe<Actor.ActorState> currentFrame;
            Keyframe<Actor.ActorState>? nextFrame;
            GetCurrentAndNextKeyframe(searchStartIndex, currentSeconds, out currentFrame, out nextFrame);
            // Only currentFrame is used. With keyframes at 0, 1 and 2 seconds, a search from index
            // 0 at 1.5 seconds returns the state at 1 second.
            return currentFrame.Value;
        }
    }
}
