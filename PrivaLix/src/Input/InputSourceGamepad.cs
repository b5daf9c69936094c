using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace PrivaLix.Input
{
	/// <summary>
	/// Represents an input source that maps Xbox 360 Controller values to the input mapping.
	/// 
	/// NOTE: Setting axis deadzone values higher than 0.25 will break the d-pad emulation logic.
	/// See IsButtonDown() and IsButtonPressed() for more information.
	/// </summary>
	public class InputSourceGamepad : InputSource
	{
		/// <summary>
		/// Left-stick magnitude past which a d-pad direction reads as held; the d-pad checks below
		/// compare against it, so axis deadzones above this value would swallow the emulated input.
		/// </summary>
		const float THUMBSTICK_TO_DPAD_DEADZONE = 0.25f;

		/// <summary>
		/// Only indices 0 to 3 are assigned; any other value leaves this at PlayerIndex.One, the
		/// enum default.
		/// </summary>
		private PlayerIndex _controllerIndex;
		private GamePadState _gamepadState;
		private GamePadState _lastGamepadState;

		private GamePadDeadZone _deadZone;

		public InputSourceGamepad(int controllerIndex, GamePadDeadZone deadZoneType)
		{
			_deadZone = deadZoneType;

			switch (controllerIndex)
			{
			case 0:
				_controllerIndex = PlayerIndex.One;
				break;
			case 1:
				_controllerIndex = PlayerIndex.Two;
				break;
			case 2:
				_controllerIndex = PlayerIndex.Three;
				break;
			case 3:
				_controllerIndex = PlayerIndex.Four;
				break;
			}
		}

		/// <summary>
		/// Updates the input source.
		/// </summary>
		public override void Update()
		{
			// Shifting the current state into the last state each frame is what lets
			// IsButtonPressed detect the frame an input first goes down.
			_lastGamepadState = _gamepadState;
			_gamepadState = GamePad.GetState(_controllerIndex, _deadZone);
		}
		/// <summary>
		/// Returns whether the specified button is down on this controller.
		/// </summary>
		public override bool IsButtonDown(InputMapping inputMapping)
		{
			if (inputMapping.GetButton() != null)
			{
				// A d-pad mapping also reads as down while the left stick leans past the threshold
				// in that direction, so stick and d-pad drive the same action.
				bool dpadEmulationActive = false;

				switch (inputMapping.GetButton().Value)
				{
				case Buttons.DPadUp:
					dpadEmulationActive = (_gamepadState.ThumbSticks.Left.Y > THUMBSTICK_TO_DPAD_DEADZONE);
					break;
				case Buttons.DPadDown:
					dpadEmulationActive = (_gamepadState.ThumbSticks.Left.Y < -THUMBSTICK_TO_DPAD_DEADZONE);
					break;
				case Buttons.DPadLeft:
					dpadEmulationActive = (_gamepadState.ThumbSticks.Left.X < -THUMBSTICK_TO_DPAD_DEADZONE);
					break;
				case Buttons.DPadRight:
					dpadEmulationActive = (_gamepadState.ThumbSticks.Left.X > THUMBSTICK_TO_DPAD_DEADZONE);
					break;
				}

				if (dpadEmulationActive == false)
				{
					// Only reached when no emulated direction fired; non d-pad buttons always take
					// this path.
					return _gamepadState.IsButtonDown(inputMapping.GetButton().Value);
				}
				else
				{
					return true;
				}
			}

			// A mapping with no button, such as a trigger or thumbstick mapping, never reads as
			// down.
			return false;
		}
		/// <summary>
		/// Returns whether the specified button is pressed on this controller.
		/// </summary>
		public override bool IsButtonPressed(InputMapping inputMapping)
		{
			if (inputMapping.GetButton() != null)
			{
				// Edge detection for the emulated d-pad: true only on the frame the stick crosses
				// the threshold, e.g. Y of 0.1 last frame and 0.6 now fires once.
				bool dpadEmulationActive = false;

				switch (inputMapping.GetButton().Value)
				{
				case Buttons.DPadUp:
					dpadEmulationActive = (_gamepadState.ThumbSticks.Left.Y > THUMBSTICK_TO_DPAD_DEADZONE && _lastGamepadState.ThumbSticks.Left.Y <= THUMBSTICK_TO_DPAD_DEADZONE);
					break;
				case Buttons.DPadDown:
					dpadEmulationActive = (_gamepadState.ThumbSticks.Left.Y < -THUMBSTICK_TO_DPAD_DEADZONE && _lastGamepadState.ThumbSticks.Left.Y >= -THUMBSTICK_TO_DPAD_DEADZONE);
					break;
				case Buttons.DPadLeft:
					dpadEmulationActive = (_gamepadState.ThumbSticks.Left.X < -THUMBSTICK_TO_DPAD_DEADZONE && _lastGamepadState.ThumbSticks.Left.X >= -THUMBSTICK_TO_DPAD_DEADZONE);
					break;
				case Buttons.DPadRight:
					dpadEmulationActive = (_gamepadState.ThumbSticks.Left.X > THUMBSTICK_TO_DPAD_DEADZONE && _lastGamepadState.ThumbSticks.Left.X <= THUMBSTICK_TO_DPAD_DEADZONE);
					break;
				}

				if (dpadEmulationActive == false)
				{
					// True only on the first frame the button is held, so holding it does not
					// repeat the press.
					return (_gamepadState.IsButtonDown(inputMapping.GetButton().Value)) && (!_lastGamepadState.IsButtonDown(inputMapping.GetButton().Value));
				}
				else
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Returns whether the specified controller is plugged in.
		/// </summary>
		public override bool IsConnected()
		{
			// While the system guide overlay is shown, the controller is reported as disconnected
			// so gameplay ignores it.
			if (Guide.IsVisible) {
				return false;
			}
			return _gamepadState.IsConnected;
		}
		/// <summary>
		/// Returns the current value of an input, which will assign a float value from 0.0 to 1.0 based on the strength of the input stick or trigger.
		/// </summary>
		public override float GetFloat(InputMapping inputMapping)
		{
			// If we got a button input...
			if (inputMapping.GetButton() != null)
			{
				// if the button is down, return 1.0
				if (_gamepadState.IsButtonDown(inputMapping.GetButton().Value))
				{
					// A held button counts as full strength; a mapping with both a button and a
					// trigger therefore gives 1.0 whenever the button is held.
					return 1.0f;
				}
			}

			// Otherwise, check for a trigger and return that.
			if (inputMapping.GetTrigger() != null)
			{
				switch (inputMapping.GetTrigger().Value)
				{
				case InputTrigger.Left:
					return _gamepadState.Triggers.Left;
				case InputTrigger.Right:
					return _gamepadState.Triggers.Right;
				}
			}

			// Mappings with no button held and no trigger read as zero.
			return 0.0f;
		}
		/// <summary>
		/// Returns the X and Y axis of the input source. Typically this will be the thumbstick on a game controller.
		/// </summary>
		public override Vector2 GetVector2(InputMapping inputMapping)
		{
			if (inputMapping.GetThumbstick() != null)
			{
				switch (inputMapping.GetThumbstick().Value)
				{
				case InputThumbstick.Left:
					return _gamepadState.ThumbSticks.Left;
				case InputThumbstick.Right:
					return _gamepadState.ThumbSticks.Right;
				}
			}

			// Mappings without a thumbstick give a zero vector rather than failing.
			return Vector2.Zero;
		}
	}
}
