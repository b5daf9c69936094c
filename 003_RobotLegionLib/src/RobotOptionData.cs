using RobotLegionLib.Sound;
using Microsoft.Xna.Framework;

namespace RobotLegionLib
{
  /// <summary>
  /// Options are edited as pending values and only become the stored values on commit; volume
  /// changes take effect at once so the player can hear them.
  /// </summary>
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
      // Commit right after the defaults so a new instance starts with nothing pending.
      this.RestoreDefaults();
      this.CommitValues();
    }

    public float SoundVolume
    {
      get => this._pendingSoundVolume;
      set
      {
        this._pendingSoundVolume = MathHelper.Clamp(value, 0.0f, 1f);
        this.ApplyVolumeSettings();
      }
    }

    public float MusicVolume
    {
      get => this._pendingMusicVolume;
      set
      {
        this._pendingMusicVolume = MathHelper.Clamp(value, 0.0f, 1f);
        this.ApplyVolumeSettings();
      }
    }

    public bool RumbleEnabled
    {
      get => this._pendingRumbleEnabled;
      set => this._pendingRumbleEnabled = value;
    }

    public void RestoreDefaults()
    {
      this.SoundVolume = 1f;
      this.MusicVolume = 1f;
      this.RumbleEnabled = true;
    }

    /// <summary>
    /// True when any pending value differs from the committed one.
    /// </summary>
    public bool HasPendingCommits()
    {
      if ((double)this._pendingSoundVolume == (double)this._soundVolume && (double)this._pendingMusicVolume == (double)this._musicVolume)
        return this._pendingRumbleEnabled != this._rumbleEnabled;
      return true;
    }

    public void CommitValues()
    {
      this._soundVolume = this._pendingSoundVolume;
      this._musicVolume = this._pendingMusicVolume;
      this._rumbleEnabled = this._pendingRumbleEnabled;
    }

    /// <summary>
    /// Goes back to the committed values and reapplies their volumes, undoing what was heard while
    /// editing.
    /// </summary>
    public void CancelPendingValues()
    {
      this._pendingSoundVolume = this._soundVolume;
      this._pendingMusicVolume = this._musicVolume;
      this._pendingRumbleEnabled = this._rumbleEnabled;
      this.ApplyVolumeSettings();
    }

    private void ApplyVolumeSettings()
    {
      SoundSystem.AdjustVolume("Default", this._pendingSoundVolume);
      SoundSystem.AdjustVolume("Music", this._pendingMusicVolume);
    }
  }
}
