using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;

using PrivaLix.Actor;
using PrivaLix.Sprite;

namespace PrivaLix.Animation
{
    /// <summary>
    /// Keyframed sequence of ActorState values built from string keyframes.
    /// </summary>
    public class ActorStateSequence : KeyframeSequence<ActorState>
    {
        public ActorStateSequence(KeyframeDataString keyframeData) : base(CreateActorStates(keyframeData))
        {
        }

        public void SetKeyframeData(KeyframeDataString keyframeData)
        {
            SetKeyframeData(CreateActorStates(keyframeData));
        }

        /// <summary>
        /// Converts a list keyframes of strings into actor states and returns keyframe data of actor states
        /// </summary>
        /// <param name="keyframeData"></param>
        private static KeyframeDataActorState CreateActorStates(KeyframeDataString keyframeData)
        {
            // convert keyframe list into a list of actor states
            if (keyframeData != null)
            {
                // Each string keyframe becomes an ActorState keyframe at the same time, and the
                // loop type is carried over.
                List<Keyframe<ActorState>> states = new List<Keyframe<ActorState>>(keyframeData.Count);

                for (int i = 0; i < keyframeData.Count; ++i)
                    states.Add(new Keyframe<ActorState>(keyframeData.GetKeyframe(i).Seconds, new ActorState(keyframeData.GetKeyframe(i).Value)));

                KeyframeDataActorState outData = new KeyframeDataActorState(states);
                outData.LoopType = keyframeData.LoopType;

                return outData;
            }

            // Null input gives null data, which leaves the sequence without keyframes so Tick does
            // nothing.
            return null;
        }
    }
}
