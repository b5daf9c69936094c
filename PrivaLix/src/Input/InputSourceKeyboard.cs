/*
 * Reads the keyboard as an InputSource by keeping this frame's and the previous frame's
 * KeyboardState, which Update shifts and refreshes, so Update should run before each round of
 * queries. Button, press and float queries use the mapping's key and return false or zero when the
 * mapping has none. Two virtual thumbsticks, each set up with four keys through
 * SetVirtualThumbstick, turn direction key presses into vectors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PrivaLix.Input
{
    internal struct VirtualKeyboardThumbstick
    {
        public Keys UpKey;
        public Keys DownKey;
        public Keys LeftKey;
        public Keys RightKey;

        public VirtualKeyboardThumbstick(Keys upKey, Keys downKey, Keys leftKey, Keys rightKey)
        {
            UpKey = upKey;
            DownKey = downKey;
            LeftKey = leftKey;
            RightKey = rightKey;
        }
    }

    public class InputSourceKeyboard : InputSource
    {
        private KeyboardState _keyboardState;
        private KeyboardState _lastKeyboardState;
        /// <summary>
        /// One entry per InputThumbstick value, indexed by its int; entries never set keep the
        /// default key value.
        /// </summary>
        private VirtualKeyboardThumbstick[] _virtualThumbsticks = new VirtualKeyboardThumbstick[2];

        public override void Update()
        {
            _lastKeyboardState = _keyboardState;
            _keyboardState = Keyboard.GetState();
        }

        public void SetVirtualThumbstick(InputThumbstick thumbstick, Keys upKey, Keys downKey, Keys leftKey, Keys rightKey)
        {
            _virtualThumbsticks[(int)thumbstick] = new VirtualKeyboardThumbstick(upKey, downKey, leftKey, rightKey);
        }

        public override bool IsButtonDown(InputMapping inputMapping)
        {
            if (inputMapping.GetKey() != null)
                return _keyboardState.IsKeyDown((Keys)inputMapping.GetKey());
            return false;
        }

        public override bool IsButtonPressed(InputMapping inputMapping)
        {
            if (inputMapping.GetKey() != null)
                return _keyboardState.IsKeyDown((Keys)inputMapping.GetKey()) && !_lastKeyboardState.IsKeyDown((Keys)inputMapping.GetKey());
            return false;
        }

        public override bool IsConnected()
        {
            return false;
        }

        public override float GetFloat(InputMapping inputMapping)
        {
            if (inputMapping.GetKey() != null)
            {
                // Keys are digital and give only 1 or 0, never a value in between.
                if (_keyboardState.IsKeyDown((Keys)inputMapping.GetKey()))
                    return 1f;
            }
            return 0f;
        }

        public override Vector2 GetVector2(InputMapping inputMapping)
        {
            if (inputMapping.GetThumbstick() != null)
            {
                VirtualKeyboardThumbstick thumbstick = _virtualThumbsticks[(int)inputMapping.GetThumbstick()];
                // Left wins over right and up wins over down when both are held, and up gives
                // positive Y. Holding Left and Up yields (-1, 1), with no normalization of the
                // diagonal.
                return new Vector2(_keyboardState.IsKeyDown(thumbstick.LeftKey) ? -1f : (_keyboardState.IsKeyDown(thumbstick.RightKey) ? 1f : 0f),
                                   _keyboardState.IsKeyDown(thumbstick.UpKey) ? 1f : (_keyboardState.IsKeyDown(thumbstick.DownKey) ? -1f : 0f));
            }
            return Vector2.Zero;
        }


    }
}
