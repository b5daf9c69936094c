/*
 * Maps a player's input source to a name, with one subclass per source kind: keyboard key, gamepad
 * button, thumbstick or trigger. The base answers null to every Get query and false to
 * IsThumbstickInverseY, and each subclass overrides only the query for its own kind, so a caller
 * learns the kind by which getter returns a value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PrivaLix.Input
{
    /// <summary>
    /// A mapping associates a specific input with a named action so the rest of the program
    /// does not worry about the source of the input. Mappings can be either digital or analog:
    /// 
    /// digital = keypress, gamepad button press
    /// analog  = gamepad axis or trigger
    /// </summary>
    public class InputMapping
    {
        /// <summary>
        /// Shared placeholder with player index -1; as a plain InputMapping every Get query on it
        /// returns null.
        /// </summary>
        public static InputMapping None = new InputMapping(-1, "None");

        public int PlayerIndex;
        public string InputName;

        public InputMapping(int playerIndex, string inputName)
        {
            PlayerIndex = playerIndex;
            InputName = inputName;
        }

        /// <summary>
        /// Null by default; InputMappingKeyboard overrides it to return its key, and the other
        /// getters follow the same pattern for buttons, thumbsticks and triggers.
        /// </summary>
        public virtual Keys? GetKey()
        {
            return null;
        }
        public virtual Buttons? GetButton()
        {
            return null;
        }
        public virtual InputThumbstick? GetThumbstick()
        {
            return null;
        }
        public virtual InputTrigger? GetTrigger()
        {
            return null;
        }

        /// <summary>
        /// InputMappingGamepadThumbstick overrides this to return the InverseY flag it was built
        /// with; the base reports false.
        /// </summary>
        public virtual bool IsThumbstickInverseY()
        {
            return false;
        }
    }

    //------------------------------------------
    public class InputMappingKeyboard : InputMapping
    {
        public Keys Key;

        public InputMappingKeyboard(int playerIndex, Keys key, string inputName)
            : base(playerIndex, inputName)
        {
            Key = key;
        }

        public override Keys? GetKey()
        {
            return Key;
        }
    }

    //------------------------------------------
    public class InputMappingGamepadButton : InputMapping
    {
        public Buttons Button;

        public InputMappingGamepadButton(int playerIndex, Buttons button, string inputName)
            : base(playerIndex, inputName)
        {
            Button = button;
        }

        public override Buttons? GetButton()
        {
            return Button;
        }
    }

    //------------------------------------------
    public class InputMappingGamepadThumbstick : InputMapping
    {
        public InputThumbstick Thumbstick;
        public bool InverseY;

        public InputMappingGamepadThumbstick(int playerIndex, InputThumbstick thumbstick, string inputName, bool inverseY)
            : base(playerIndex, inputName)
        {
            Thumbstick = thumbstick;
            InverseY = inverseY;
        }

        public override InputThumbstick? GetThumbstick()
        {
            return Thumbstick;
        }

        public override bool IsThumbstickInverseY()
        {
            return InverseY;
        }
    }

    //------------------------------------------
    public class InputMappingGamepadTrigger : InputMapping
    {
        public InputTrigger Trigger;

        public InputMappingGamepadTrigger(int playerIndex, InputTrigger trigger, string inputName)
            : base(playerIndex, inputName)
        {
            Trigger = trigger;
        }

        public override InputTrigger? GetTrigger()
        {
            return Trigger;
        }
    }
}
