/*
 * Typed keyframe tracks for int, float, Vector2, Color, string and bool, built on KeyframeData<T>,
 * whose GetCurrentAndNextKeyframe finds the keyframes on either side of a time. The int, float,
 * Vector2 and Color tracks turn the position between those two keyframes into a fraction and pass
 * it to the track's Interpolator, which picks the matching overload by value type. The string and
 * bool tracks return the current keyframe's value as it is. Keyframe<T> is a plain pair of a time
 * and a value.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PrivaLix.Animation
{
    /// <summary>
    /// Holds the value a track takes at Seconds; being a struct, a copy read from a list is
    /// separate from the list entry.
    /// </summary>
    public struct Keyframe<T>
    {
        public float Seconds;
        public T Value;

        public Keyframe(float seconds, T value)
        {
            Seconds = seconds;
            Value = value;
        }
    }

    public class KeyframeDataInt : KeyframeData<int>
    {
        public KeyframeDataInt() : base() { }
        public KeyframeDataInt(int initialCapacity) : base(initialCapacity) { }
        public KeyframeDataInt(List<Keyframe<int>> keyframes) : base(keyframes) { }
        public KeyframeDataInt(List<Keyframe<int>> keyframes, KeyframeInterpolator interpolator) : base(keyframes, interpolator) { }

        public override int GetCurrentValue(int searchStartIndex, float currentSeconds)
        {
            Keyframe<int> curKeyframe;
            Keyframe<int>? nextKeyframe;
            // The next lines read nextKeyframe.Value without a check, so this method relies on the
            // lookup always supplying a next keyframe.
            GetCurrentAndNextKeyframe(searchStartIndex, currentSeconds, out curKeyframe, out nextKeyframe);

            // Fraction of the way from the current to the next keyframe. Example: current at 1.0s
            // with value 10, next at 3.0s with value 30, currentSeconds 2.5 gives 1.5 / 2.0 =
            // 0.75, and Linear gives 10 + (int)(20 * 0.75) = 25. Equal keyframe times give 0
            // instead of dividing by zero, so the current value is returned.
            float percentToNextFrame = (nextKeyframe.Value.Seconds - curKeyframe.Seconds == 0) ? 0 : ((currentSeconds - curKeyframe.Seconds) / (nextKeyframe.Value.Seconds - curKeyframe.Seconds));
            return Interpolator.Interpolate(curKeyframe.Value, nextKeyframe.Value.Value, percentToNextFrame);
        }
    }

    public class KeyframeDataFloat : KeyframeData<float>
    {
        public KeyframeDataFloat() : base() { }
        public KeyframeDataFloat(int initialCapacity) : base(initialCapacity) { }
        public KeyframeDataFloat(List<Keyframe<float>> keyframes) : base(keyframes) { }
        public KeyframeDataFloat(List<Keyframe<float>> keyframes, KeyframeInterpolator interpolator) : base(keyframes, interpolator) { }

        public override float GetCurrentValue(int searchStartIndex, float currentSeconds)
        {
            Keyframe<float> curKeyframe;
            Keyframe<float>? nextKeyframe;
            GetCurrentAndNextKeyframe(searchStartIndex, currentSeconds, out curKeyframe, out nextKeyframe);

            // Same fraction as the int track; float results keep their fractional part.
            float percentToNextFrame = (nextKeyframe.Value.Seconds - curKeyframe.Seconds == 0) ? 0 : ((currentSeconds - curKeyframe.Seconds) / (nextKeyframe.Value.Seconds - curKeyframe.Seconds));
            return Interpolator.Interpolate(curKeyframe.Value, nextKeyframe.Value.Value, percentToNextFrame);
        }
    }

    public class KeyframeDataVector2 : KeyframeData<Vector2>
    {
        public KeyframeDataVector2() : base() { }
        public KeyframeDataVector2(int initialCapacity) : base(initialCapacity) { }
        public KeyframeDataVector2(List<Keyframe<Vector2>> keyframes) : base(keyframes) { }
        public KeyframeDataVector2(List<Keyframe<Vector2>> keyframes, KeyframeInterpolator interpolator) : base(keyframes, interpolator) { }

        public override Vector2 GetCurrentValue(int searchStartIndex, float currentSeconds)
        {
            Keyframe<Vector2> curKeyframe;
            Keyframe<Vector2>? nextKeyframe;
            GetCurrentAndNextKeyframe(searchStartIndex, currentSeconds, out curKeyframe, out nextKeyframe);

            // The Vector2 overloads blend X and Y with the same fraction.
            float percentToNextFrame = (nextKeyframe.Value.Seconds - curKeyframe.Seconds == 0) ? 0 : ((currentSeconds - curKeyframe.Seconds) / (nextKeyframe.Value.Seconds - curKeyframe.Seconds));
            return Interpolator.Interpolate(curKeyframe.Value, nextKeyframe.Value.Value, percentToNextFrame);
        }
    }

    public class KeyframeDataColor : KeyframeData<Color>
    {
        public KeyframeDataColor() : base() { }
        public KeyframeDataColor(int initialCapacity) : base(initialCapacity) { }
        public KeyframeDataColor(List<Keyframe<Color>> keyframes) : base(keyframes) { }
        public KeyframeDataColor(List<Keyframe<Color>> keyframes, KeyframeInterpolator interpolator) : base(keyframes, interpolator) { }

        public override Color GetCurrentValue(int searchStartIndex, float currentSeconds)
        {
            Keyframe<Color> curKeyframe;
            Keyframe<Color>? nextKeyframe;
            GetCurrentAndNextKeyframe(searchStartIndex, currentSeconds, out curKeyframe, out nextKeyframe);

            float percentToNextFrame = (nextKeyframe.Value.Seconds - curKeyframe.Seconds == 0) ? 0 : ((currentSeconds - curKeyframe.Seconds) / (nextKeyframe.Value.Seconds - curKeyframe.Seconds));
            // Both Linear and SmoothStep blend colors with Color.Lerp, so for this track they give
            // the same result.
            return Interpolator.Interpolate(curKeyframe.Value, nextKeyframe.Value.Value, percentToNextFrame);
        }
    }

    public class KeyframeDataString : KeyframeData<string>
    {
        public KeyframeDataString() : base() { }
        public KeyframeDataString(int initialCapacity) : base(initialCapacity) { }
        public KeyframeDataString(List<Keyframe<string>> keyframes) : base(keyframes) { }
        public KeyframeDataString(List<Keyframe<string>> keyframes, KeyframeInterpolator interpolator) : base(keyframes, interpolator) { }

        public override string GetCurrentValue(int searchStartIndex, float currentSeconds)
        {
            Keyframe<string> curKeyframe;
            Keyframe<string>? nextKeyframe;
            // The lookup still runs to find the current keyframe. The interpolator passed to the
            // constructor is never consulted, so the value changes in a step at each keyframe
            // time.
            GetCurrentAndNextKeyframe(searchStartIndex, currentSeconds, out curKeyframe, out nextKeyframe);

            //strings do not interpolate
            return curKeyframe.Value;
        }
    }

    public class KeyframeDataBool : KeyframeData<bool>
    {
        public KeyframeDataBool() : base() { }
        public KeyframeDataBool(int initialCapacity) : base(initialCapacity) { }
        public KeyframeDataBool(List<Keyframe<bool>> keyframes) : base(keyframes) { }
        public KeyframeDataBool(List<Keyframe<bool>> keyframes, KeyframeInterpolator interpolator) : base(keyframes, interpolator) { }

        public override bool GetCurrentValue(int searchStartIndex, float currentSeconds)
        {
            Keyframe<bool> curKeyframe;
            Keyframe<bool>? nextKeyframe;
            // As with strings, the interpolator has no effect here and nextKeyframe is never read.
            GetCurrentAndNextKeyframe(searchStartIndex, currentSeconds, out curKeyframe, out nextKeyframe);

            //bools come in one flavor only
            return curKeyframe.Value;
        }
    }
}
