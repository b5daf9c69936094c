/*
 * Abstract input device that is polled through Update, then queried by InputMapping for held or
 * newly pressed buttons, analog values and two-axis vectors.
 */
using Microsoft.Xna.Framework;

namespace PrivaLix.Input
{
    public abstract class InputSource
    {
        public abstract void Update();
        public abstract bool IsButtonDown(InputMapping inputMapping);
        public abstract bool IsButtonPressed(InputMapping inputMapping);
        public abstract bool IsConnected();
        public abstract float GetFloat(InputMapping inputMapping);
        public abstract Vector2 GetVector2(InputMapping inputMapping);
    }
}
