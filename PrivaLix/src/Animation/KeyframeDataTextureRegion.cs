using System.Collections.Generic;

using Microsoft.Xna.Framework;
using PrivaLix.Sprite;

namespace PrivaLix.Animation
{
    /// <summary>
    /// Keyframe data object to contain a collection of TextureRegion keyframes
    /// </summary>
    public class KeyframeDataTextureRegion : KeyframeData<TextureRegion>
    {
        /// <summary>
        /// Set up a texture region keyframe object with an empty list, allocating space for
        /// initialCapacity keyframes in the list
        /// </summary>
        /// <param name="initialCapacity">Number of keyframes to allocate space for</param>
        public KeyframeDataTextureRegion(int initialCapacity)
            : base(initialCapacity)
        {
        }

        /// <summary>
        /// Set up a texture region keyframe data object with a collection of keyframes
        /// </summary>
        /// <param name="keyframes">Collection of keyframes</param>
        public KeyframeDataTextureRegion(List<Keyframe<TextureRegion>> keyframes)
            : base(keyframes)
        {
        }

        /// <summary>
        /// Set up a texture region keyframe data object with a collection of keyframes and a given
        /// interpolation function, which defaults to step if none is supplies
        /// </summary>
        /// <param name="keyframes">Collection of keyframes</param>
        /// <param name="interpolator">Interpolation function used during replay</param>
        public KeyframeDataTextureRegion(List<Keyframe<TextureRegion>> keyframes, KeyframeInterpolator interpolator)
            : base(keyframes, interpolator)
        {
        }
        
        /// <summary>
        /// Retrieve the current value given the current time (class contract requirement)
        /// </summary>
        /// <param name="searchStartIndex">Source index to start searching in</param>
        /// <param name="currentSeconds">Seconds to search for in the keyframe list</param>
        public override TextureRegion GetCurrentValue(int searchStartIndex, float currentSeconds)
        {
            // retrieve adjascent keyframes
            Keyframe<TextureRegion> current;
            // Texture regions are not blended. The region of the current keyframe, as chosen by
            // GetCurrentAndNextKeyframe starting from searchStartIndex, is returned as is until a
            // later keyframe becomes current. The output therefore steps from one region to the
            // next whatever interpolator was passed in.
            Keyframe<TextureRegion>? next;
            GetCurrentAndNextKeyframe(searchStartIndex, currentSeconds, out current, out next);

            // for now, return the current value and assume we're using a stair step
            return current.Value;
        }
    }
}
