using System;
using System.Collections.Generic;

namespace PrivaLix.Animation
{
	// An extension of keyframe data specifically for Actions - has a delegate member, so it is handled differently
	public class KeyframeDataAction : KeyframeData<Action>
	{
		/// <summary>
		/// Keyframe data whose values are parameterless method delegates, resolved by
		/// FunctionCallSequence.
		/// </summary>
		public KeyframeDataAction(int initialCapacity)
			: base(initialCapacity)
		{
		}

		public KeyframeDataAction(List<Keyframe<Action>> keyframes)
			: base(keyframes)
		{
		}

		public KeyframeDataAction(List<Keyframe<Action>> keyframes, KeyframeInterpolator interpolator)
			: base(keyframes, interpolator)
		{
		}

		// We don't ever *actually* interpolate function delegates, so we just find the proper delegate and return it
		public override Action GetCurrentValue(int searchStartIndex, float currentSeconds)
		{
			// Only the current keyframe matters; the next one is fetched by the shared helper and
			// ignored.
			Keyframe<Action> currentKeyframe;
			Keyframe<Action>? nextKeyframe;
			GetCurrentAndNextKeyframe(searchStartIndex, currentSeconds, out currentKeyframe, out nextKeyframe);
			return currentKeyframe.Value;
		}
	}
}
