/*
 * Holds the sound volume, music volume and rumble settings as pending values with committed copies
 * behind them. Setters change only the pending values. The volume setters clamp to 0..1 and send
 * both pending volumes to the sound system at once, so a change is heard before it is committed.
 * Committing copies pending to committed; cancelling copies them back and reapplies the volumes.
 * The constructor commits the defaults, so a new instance has nothing pending.
 */
using RobotLegionLib.Sound;
using Microsoft.Xna.Framework;

namespace RobotLegionLib {
	public class ItanoOptionData {
		private float _pendingSoundVolume;
		private float _pendingMusicVolume;

		private bool _pendingRumbleEnabled;
		
		private float _soundVolume;
		private float _musicVolume;
		private bool _rumbleEnabled;
		
		public ItanoOptionData() {
			RestoreDefaults();
			CommitValues();
		}
		
		public float SoundVolume {
			get {return _pendingSoundVolume;}
			set {
				// Values outside 0..1 are clamped; e.g. 1.3 becomes 1.
				_pendingSoundVolume = MathHelper.Clamp(value, 0.0f, 1.0f);
				ApplyVolumeSettings();
			}
		}
		
		public float MusicVolume {
			get {return _pendingMusicVolume;}
			set {
				_pendingMusicVolume = MathHelper.Clamp(value, 0.0f, 1.0f);
				ApplyVolumeSettings();
			}
		}
		
		public bool RumbleEnabled {
			get {return _pendingRumbleEnabled;}
			// Rumble is only stored here; nothing in this class applies it.
			set {_pendingRumbleEnabled = value;}
		}
		
		public void RestoreDefaults() {
			SoundVolume = 1.0f;
			MusicVolume = 1.0f;
			RumbleEnabled = true;
		}
		
		public bool HasPendingCommits() {
			// Exact comparison, so any change to any of the three settings counts, even one set
			// back to the same value.
			return _pendingSoundVolume != _soundVolume
				|| _pendingMusicVolume != _musicVolume
				|| _pendingRumbleEnabled != _rumbleEnabled;
		}
		
		public void CommitValues() {
			_soundVolume = _pendingSoundVolume;
			_musicVolume = _pendingMusicVolume;
			_rumbleEnabled = _pendingRumbleEnabled;
		}
		
		public void CancelPendingValues() {
			_pendingSoundVolume = _soundVolume;
			_pendingMusicVolume = _musicVolume;
			_pendingRumbleEnabled = _rumbleEnabled;
			// The volumes are sent again so the sound system matches the restored values.
			ApplyVolumeSettings();
		}
		
		private void ApplyVolumeSettings() {
			SoundSystem.AdjustVolume("Default", _pendingSoundVolume);
			SoundSystem.AdjustVolume("Music", _pendingMusicVolume);
		}
	}
}
