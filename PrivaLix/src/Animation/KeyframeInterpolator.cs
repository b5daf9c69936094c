/*
 * Interpolation strategies, each offered as a shared static instance: None holds the first value,
 * Linear blends in proportion to delta, and SmoothStep eases in and out through
 * MathHelper.SmoothStep. Each supplies overloads for int, float, Vector2 and Color, so a keyframe
 * track gets the right one from its value type. Every overload calls ValidateDelta first, but its
 * body is empty, so no range is enforced on delta.
 */
using Microsoft.Xna.Framework;

namespace PrivaLix.Animation
{
    public abstract class KeyframeInterpolator
    {
        /// <summary>
        /// The interpolator classes hold no fields, so one instance of each can serve every track.
        /// </summary>
        public static KeyframeInterpolator None = new KeyframeInterpolatorNone();
        public static KeyframeInterpolator Linear = new KeyframeInterpolatorLinear();
        public static KeyframeInterpolator SmoothStep = new KeyframeInterpolatorSmoothStep();

        public abstract int Interpolate(int value1, int value2, float delta);
        public abstract float Interpolate(float value1, float value2, float delta);
        public abstract Vector2 Interpolate(Vector2 value1, Vector2 value2, float delta);
        public abstract Color Interpolate(Color value1, Color value2, float delta);

        protected void ValidateDelta(float delta) { }
    }

    public class KeyframeInterpolatorNone : KeyframeInterpolator
    {
        public override int Interpolate(int value1, int value2, float delta)
        {
            ValidateDelta(delta);
            // Exact float comparison: delta 0.999 still returns value1. With the fractions the
            // keyframe tracks compute, this means the first value holds until the time lands
            // exactly on the next keyframe.
            return (delta == 1) ? value2 : value1;
        }

        public override float Interpolate(float value1, float value2, float delta)
        {
            ValidateDelta(delta);
            return (delta == 1) ? value2 : value1;
        }

        public override Vector2 Interpolate(Vector2 value1, Vector2 value2, float delta)
        {
            ValidateDelta(delta);
            return (delta == 1) ? value2 : value1;
        }

        public override Color Interpolate(Color value1, Color value2, float delta)
        {
            ValidateDelta(delta);
            return (delta == 1) ? value2 : value1;
        }
    }

    public class KeyframeInterpolatorLinear : KeyframeInterpolator
    {
        public override int Interpolate(int value1, int value2, float delta)
        {
            ValidateDelta(delta);
            // The cast truncates toward zero. Example: 10 to 13 at 0.5 gives 10 + (int)1.5 = 11,
            // while 13 to 10 at 0.5 gives 13 + (int)(-1.5) = 12.
            return value1 + (int)((value2 - value1) * delta);
        }

        public override float Interpolate(float value1, float value2, float delta)
        {
            ValidateDelta(delta);
            return value1 + (value2 - value1) * delta;
        }

        public override Vector2 Interpolate(Vector2 value1, Vector2 value2, float delta)
        {
            ValidateDelta(delta);
            return value1 + (value2 - value1) * delta;
        }

        public override Color Interpolate(Color value1, Color value2, float delta)
        {
            ValidateDelta(delta);
            return Color.Lerp(value1, value2, delta);
        }
    }

    public class KeyframeInterpolatorSmoothStep : KeyframeInterpolator
    {
        public override int Interpolate(int value1, int value2, float delta)
        {
            ValidateDelta(delta);
            // The ints are widened to float for the smoothing, and the cast truncates the result
            // toward zero.
            return (int)MathHelper.SmoothStep(value1, value2, delta);
        }

        public override float Interpolate(float value1, float value2, float delta)
        {
            ValidateDelta(delta);
            return MathHelper.SmoothStep(value1, value2, delta);
        }

        public override Vector2 Interpolate(Vector2 value1, Vector2 value2, float delta)
        {
            ValidateDelta(delta);
            // Eases each component on its own, with the same delta.
            return new Vector2(MathHelper.SmoothStep(value1.X, value2.X, delta), MathHelper.SmoothStep(value1.Y, value2.Y, delta));
        }

        public override Color Interpolate(Color value1, Color value2, float delta)
        {
            ValidateDelta(delta);
            // Colors have no smoothed curve here; this falls back to the same Color.Lerp that
            // Linear uses.
            return Color.Lerp(value1, value2, delta);
        }
    }
}
