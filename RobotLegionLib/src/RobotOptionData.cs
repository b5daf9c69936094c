/*
 * Keeps sound, music and rumble options as pending values edited by the menu plus a committed
 * copy. Volume edits reach the sound system at once so they can be heard; CancelPendingValues
 * restores and reapplies the committed values.
 */
using RobotLegionLib.Sound;
using Microsoft.Xna.Framework;

namespace RobotLegionLib
{
  public class RobotOptionData
  {
    private float _pendingSoundVolume;
    private float _pendingMusicVolume;
    private bool _pendingRumbleEnabled;
    private float _soundVolume;
    private float _musicVolume;
    private bool _rumbleEnabled;

    public RobotOptionData()
    {
      // Committing right after the defaults leaves nothing pending.
      RestoreDefaults();
      CommitValues();
    }

    public float SoundVolume
    {
      get => _pendingSoundVolume;
      set
      {
        // Input is clamped to 0 to 1, so 1.3 is stored as 1.
        _pendingSoundVolume = MathHelper.Clamp(value, 0.0f, 1f);
        ApplyVolumeSettings();
      }
    }

    public float MusicVolume
    {
      get => _pendingMusicVolume;
      set
      {
        _pendingMusicVolume = MathHelper.Clamp(value, 0.0f, 1f);
        ApplyVolumeSettings();
      }
    }

    public bool RumbleEnabled
    {
      get => _pendingRumbleEnabled;
      set => _pendingRumbleEnabled = value;
    }

    public void RestoreDefaults()
    {
      SoundVolume = 1f;
      MusicVolume = 1f;
      RumbleEnabled = true;
    }

    public bool HasPendingCommits()
    {
      // True when any of the three pending values differs from its committed one.
      if (_pendingSoundVolume == _soundVolume && _pendingMusicVolume == _musicVolume)
        return _pendingRumbleEnabled != _rumbleEnabled;
      return true;
    }

    public void CommitValues()
    {
      _soundVolume = _pendingSoundVolume;
      _musicVolume = _pendingMusicVolume;
      _rumbleEnabled = _pendingRumbleEnabled;
    }

    public void CancelPendingValues()
    {
      _pendingSoundVolume = _soundVolume;
      _pendingMusicVolume = _musicVolume;
      _pendingRumbleEnabled = _rumbleEnabled;
      ApplyVolumeSettings();
    }

    private void ApplyVolumeSettings()
    {
      // Only the two volume channels are applied; rumble is not.
      SoundSystem.AdjustVolume("Default", _pendingSoundVolume);
      SoundSystem.AdjustVolume("Music", _pendingMusicVolume);
    }
  }
}
