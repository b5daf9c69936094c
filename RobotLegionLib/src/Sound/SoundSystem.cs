/*
 * Wraps the XNA audio engine, wave bank and sound bank behind static calls that play cues by
 * SoundDefs value. Initialize loads the banks and builds the list of enum names that Play and
 * StopMusic index by integer value, so it must run before either of them. Without audio hardware
 * the banks stay null and playback calls return silently. Music is tracked in _lastMusic, so
 * asking for the current track again does nothing and a new track first stops the old one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using System.IO;
using System.Threading;

using PrivaLix.Misc;

namespace RobotLegionLib.Sound
{
    /// <summary>
    /// Static interface for playing Cue sounds in the game.
    /// </summary> 
    public static class SoundSystem
    {
        public static void Initialize()
        {
            // Initialize audio
            try
            {
				String soundPath = "Content/Audio";
                audioEngine = new AudioEngine(Path.Combine(soundPath, "RobotLegionSound.xgs"));
                waveBank = new WaveBank(audioEngine, Path.Combine(soundPath, "Global.xwb"));

                if (waveBank != null)
                {
                    soundBank = new SoundBank(audioEngine, Path.Combine(soundPath, "Global.xsb"));
                }
            }
            catch (NoAudioHardwareException)
            {
            }

            // The list is filled in GetValues order and indexed by (int)SoundDefs, so the enum
            // values must run 0, 1, 2 and onward in that order. It is built even when no audio
            // hardware was found.
            Enum[] values = PrivaLix.Misc.EnumUtil.GetValues(typeof(SoundDefs));
            soundDefStrings = new List<string>(values.Length);

			    for (int index = 0; index < values.Length; index++)
            {
					SoundDefs enumItem = (SoundDefs)values[index];
                String name = enumItem.ToString();
					soundDefStrings.Add(name);
				}
        }

        private static void _Play(String soundName)
        {
            if (soundBank == null)
            {
                return;
            }
            soundBank.PlayCue(soundName);
        }

        public static void Play(SoundDefs sound)
        {
            if (_IsMusic(sound))
            {
                if (_lastMusic != sound)// if the music that was passed in isn't already playing
                {
                    StopMusic();
                    _lastMusic = sound;
                    _Play(soundDefStrings[(int)sound]);
                }
            }
            else
            {
                _Play(soundDefStrings[(int)sound]);
            }
        }

        /// <summary>
        /// Only these three cues count as music; every other value plays as a one-shot effect with
        /// no tracking.
        /// </summary>
        private static Boolean _IsMusic(SoundDefs sound)
        {
            Boolean isMusic = false;
            switch (sound)
            {
                case SoundDefs.music_menu: isMusic = true; break;
                case SoundDefs.music_action: isMusic = true; break;
                case SoundDefs.music_wind: isMusic = true; break;
            }
            return isMusic;
        }

        public static void StopMusic()
        {
            if (soundBank == null)
            {
                return;
            }
            if (_lastMusic != SoundDefs.None)// there is a music being played stop it
            {
                Cue cue = soundBank.GetCue(soundDefStrings[(int)_lastMusic]);
                cue.Play();// needed to allow the stop to work properly
                // Blocks the calling thread for 10 ms every time music is stopped.
                Thread.Sleep(10);
                cue.Stop(AudioStopOptions.Immediate);
                // Cleared so that a later Play of the same music starts it again.
                _lastMusic = SoundDefs.None;
            }
        }

        /// <summary>
        /// Should be called regularly, because XNA's AudioEngine.Update drives cue playback;
        /// without an engine it does nothing.
        /// </summary>
        public static void Update()
        {
            if (audioEngine != null)
            {
                audioEngine.Update();
            }
        }

        /// <summary>
        /// categoryName must name a category in the loaded engine settings; without an engine the
        /// call is ignored.
        /// </summary>
        public static void AdjustVolume(String categoryName, float volumeLevel)
        {
            if (audioEngine != null)
            {
				audioEngine.GetCategory(categoryName).SetVolume(volumeLevel);
			}
		}
        public static SoundDefs GetLastMusic()
        {
            return _lastMusic;
        }

        #region Members

        static AudioEngine audioEngine;
        static WaveBank waveBank;
        static SoundBank soundBank;
        static List<String> soundDefStrings;
        static SoundDefs _lastMusic = SoundDefs.None;

        #endregion // Members
    }
}
