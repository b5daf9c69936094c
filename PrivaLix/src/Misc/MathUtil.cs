/*
 * Vector2 extension methods that turn a direction into an angle and rotate a vector by an angle in
 * radians.
 */
using Microsoft.Xna.Framework;
using System;

namespace PrivaLix.Misc
{
    public static class MathUtil
    {
        public const float TWO_PI = MathHelper.TwoPi;

        public static float Vector2ToRadians(this Vector2 inVector)
        {
            // Atan2 takes Y first: (0, 1) gives π/2, and results lie between -π and π.
            return (float)Math.Atan2(inVector.Y, inVector.X);
        }

        public static Vector2 RotateVector2(this Vector2 sourceVector, float radians)
        {
            float cosRotation = (float)Math.Cos(radians);
            // Applying the rotation matrix below to (1, 0) with π/2 gives about (0, 1).
            float sinRotation = (float)Math.Sin(radians);

            //[cos -sin]
            //[sin cos ]
            return new Vector2(cosRotation * sourceVector.X - sinRotation * sourceVector.Y,
                                       sinRotation * sourceVector.X + cosRotation * sourceVector.Y);
        }
    }
}
