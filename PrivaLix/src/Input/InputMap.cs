/*
 * Maps named inputs to physical controls, separately for each player, and answers queries by name.
 * Each player index has its own list of mappings and its own ordered list of input sources. A
 * query gathers that player's mappings with the given name into a shared scratch list. It then
 * asks each source about each mapping and returns the first answer that is down, pressed or
 * nonzero. Update calls Update on every source.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PrivaLix.Input
{
	public class InputMap
	{
		private List<List<InputMapping>> _inputMap;
		private List<List<InputSource>> _inputSources;

		/// <summary>
		/// Reused by every query, so a query that ran during another query would clear the first
		/// query's mappings.
		/// </summary>
		private List<InputMapping> _inputMappingScratchList;

		public InputMap()
		{
			_inputMappingScratchList = new List<InputMapping>(4);
			// Without a count, room is made for four players.
			InitInputMap(4);
		}

		public InputMap(int playerCount)
		{
			_inputMappingScratchList = new List<InputMapping>(4);
			InitInputMap(playerCount);
		}

		public int PlayerCount { get { return _inputMap.Count; } }

		/// <summary>
		/// Mappings are appended, so one name can map to several controls, and mapping the same
		/// control twice adds a second entry.
		/// </summary>
		public void MapInput(int playerIndex, Keys key, string inputName)
		{
			MapInputByName(playerIndex, new InputMappingKeyboard(playerIndex, key, inputName));
		}

		public void MapInput(int playerIndex, Buttons button, string inputName)
		{
			MapInputByName(playerIndex, new InputMappingGamepadButton(playerIndex, button, inputName));
		}

		public void MapInput(int playerIndex, InputThumbstick thumbstick, string inputName)
		{
			// Thumbstick mappings default to no Y inversion.
			MapInput(playerIndex, thumbstick, inputName, false);
		}

		public void MapInput(int playerIndex, InputThumbstick thumbstick, string inputName, bool bInverseY)
		{
			MapInputByName(playerIndex, new InputMappingGamepadThumbstick(playerIndex, thumbstick, inputName, bInverseY));
		}

		public void MapInput(int playerIndex, InputTrigger trigger, string inputName)
		{
			MapInputByName(playerIndex, new InputMappingGamepadTrigger(playerIndex, trigger, inputName));
		}

		public void UnmapInput(int playerIndex, string inputName)
		{
			List<InputMapping> inputs = _inputMap[playerIndex];
			// Walks backwards so RemoveAt cannot shift an unvisited entry into the current slot.
			// Every mapping with the name is removed, and an out-of-range playerIndex throws here.
			for (int i = inputs.Count - 1; i >= 0; i--)
			{
				if (inputs[i].InputName == inputName)
				{
					inputs.RemoveAt(i);
				}
			}
		}

		public InputMapping GetInputMapping(int playerIndex, string inputName)
		{
			// An out-of-range player or an unknown name gives InputMapping.None instead of
			// throwing. When several mappings share a name, only the first one added is returned.
			if (playerIndex >= 0 && playerIndex < _inputMap.Count)
			{
				foreach (InputMapping mapping in _inputMap[playerIndex])
				{
					if (mapping.InputName == inputName)
					{
						return mapping;
					}
				}
			}
			return InputMapping.None;
		}

		public void AddInputSource(int playerIndex, InputSource inputSource)
		{
			// A source that is already present is not added again. Insertion order decides which
			// source the queries ask first.
			if (!_inputSources[playerIndex].Contains(inputSource))
			{
				_inputSources[playerIndex].Add(inputSource);
			}
		}

		public int InputSourceCount(int playerIndex)
		{
			return _inputSources[playerIndex].Count;
		}

		public void Update()
		{
			for (int playerIndex = 0; playerIndex < _inputSources.Count; ++playerIndex)
			{
				for (int sourceIndex = 0; sourceIndex < _inputSources[playerIndex].Count; ++sourceIndex)
				{
					_inputSources[playerIndex][sourceIndex].Update();
				}
			}
		}

		public bool IsConnected(int playerIndex)
		{
			for (int i = 0; i < _inputSources[playerIndex].Count; i++)
			{
				if (_inputSources[playerIndex][i].IsConnected())
				{
					return true;
				}
			}
			return false;
		}

		public Type GetTypeOfFirstConnectedInput(int playerIndex)
		{
			return GetTypeOfFirstConnectedInput(playerIndex, false);
		}

		public Type GetTypeOfFirstConnectedInput(int playerIndex, bool searchFromRear)
		{
			// Searching from the rear returns the most recently added connected source. Null means
			// no source is connected.
			if (searchFromRear)
			{
				for (int i = _inputSources[playerIndex].Count - 1; i >= 0; i--)
				{
					if (_inputSources[playerIndex][i].IsConnected())
					{
						return _inputSources[playerIndex][i].GetType();
					}
				}
			}
			else
			{
				for (int i = 0; i < _inputSources[playerIndex].Count; i++)
				{
					if (_inputSources[playerIndex][i].IsConnected())
					{
						return _inputSources[playerIndex][i].GetType();
					}
				}
			}

			return null;
		}

		public bool IsButtonDown(int playerIndex, string inputName)
		{
			_inputMappingScratchList.Clear();
			GetInputsByName(playerIndex, inputName, _inputMappingScratchList);

			bool bDown = false;
			// Sources form the outer loop, so an earlier source's answer for any mapping beats a
			// later source. With no mappings or no sources the result is false.
			foreach (InputSource source in _inputSources[playerIndex])
			{
				foreach (InputMapping mapping in _inputMappingScratchList)
				{
					bDown = source.IsButtonDown(mapping);
					if (bDown)
					{
						return bDown;
					}
				}
			}
			return bDown;
		}

		public bool IsButtonPressed(int playerIndex, string inputName)
		{
			_inputMappingScratchList.Clear();
			GetInputsByName(playerIndex, inputName, _inputMappingScratchList);

			bool bPressed = false;
			foreach (InputSource source in _inputSources[playerIndex])
			{
				foreach (InputMapping mapping in _inputMappingScratchList)
				{
					bPressed = source.IsButtonPressed(mapping);
					if (bPressed)
					{
						return bPressed;
					}
				}
			}
			return bPressed;
		}

		public float GetFloat(int playerIndex, string inputName)
		{
			_inputMappingScratchList.Clear();
			GetInputsByName(playerIndex, inputName, _inputMappingScratchList);

			float floatVal = 0.0f;
			foreach (InputSource source in _inputSources[playerIndex])
			{
				foreach (InputMapping mapping in _inputMappingScratchList)
				{
					floatVal = source.GetFloat(mapping);
					// Only an exact zero counts as no input, so negative axis values are returned
					// as well. Example: if the first source gives 0 and the second gives 0.5, the
					// result is 0.5.
					if (floatVal != 0.0f)
					{
						return floatVal;
					}
				}
			}
			return floatVal;
		}

		public Vector2 GetVector2(int playerIndex, string inputName)
		{
			_inputMappingScratchList.Clear();
			GetInputsByName(playerIndex, inputName, _inputMappingScratchList);

			Vector2 vectorVal = Vector2.Zero;
			foreach (InputSource source in _inputSources[playerIndex])
			{
				foreach (InputMapping mapping in _inputMappingScratchList)
				{
					vectorVal = source.GetVector2(mapping);
					if (vectorVal != Vector2.Zero)
					{
						// The flip follows the mapping that produced the value: (0.3, 0.8) from an
						// inverted thumbstick mapping returns (0.3, -0.8).
						vectorVal.Y *= (mapping.IsThumbstickInverseY() ? -1.0f : 1.0f);
						return vectorVal;
					}
				}
			}
			return vectorVal;
		}

		private void InitInputMap(int playerCount)
		{
			_inputMap = new List<List<InputMapping>>(playerCount);
			_inputSources = new List<List<InputSource>>(playerCount);

			for (int i = 0; i < playerCount; i++)
			{
				// Both sizes are only starting capacities; the lists grow past them.
				_inputMap.Add(new List<InputMapping>(16));
				_inputSources.Add(new List<InputSource>(2)); // two input sources for each player by default
			}
		}

		/// <summary>
		/// Appends without clearing, so callers clear the target list first. Names match by
		/// ordinal, case-sensitive string equality.
		/// </summary>
		private void GetInputsByName(int playerIndex, string inputName, List<InputMapping> inputMappings)
		{
			List<InputMapping> playerInputMap = _inputMap[playerIndex];
			for (int i = 0; i < playerInputMap.Count; i++)
			{
				if (playerInputMap[i].InputName == inputName)
				{
					inputMappings.Add(playerInputMap[i]);
				}
			}
		}

		private void MapInputByName(int playerIndex, InputMapping inputMapping)
		{
			List<InputMapping> inputs = _inputMap[playerIndex];
			inputs.Add(inputMapping);		
		}
	}
}
