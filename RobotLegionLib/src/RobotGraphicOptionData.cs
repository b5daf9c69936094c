/*
 * Graphic options kept in two stages. The public properties read and write only the pending flags.
 * CommitValues copies pending to committed, CancelPendingValues copies committed back, and
 * HasPendingCommits reports whether any of the three flags differ. The constructor sets the
 * defaults and commits them, so a new instance starts with nothing pending.
 */
using RobotLegionLib.Scene;
using RobotLegionLib.Sound;
using PrivaLix.Input;

namespace RobotLegionLib
{
	public class RobotGraphicOptionData
	{
		private bool _pendingVignetteEnabled;
		private bool _pendingBulletTrailsEnabled;
		private bool _pendingExplosionSmokeEnabled;

		private bool _vignetteEnabled;
		private bool _bulletTrailsEnabled;
		private bool _explosionSmokeEnabled;

		public RobotGraphicOptionData()
		{
			this.RestoreDefaults();
			this.CommitValues();
		}

		public bool VignetteEnabled
		{
			get { return _pendingVignetteEnabled; }
			set { _pendingVignetteEnabled = value; }
		}

		public bool BulletTrailsEnabled
		{
			get { return _pendingBulletTrailsEnabled; }
			set { _pendingBulletTrailsEnabled = value; }
		}

		public bool ExplosionSmokeEnabled
		{
			get { return _pendingExplosionSmokeEnabled; }
			set { _pendingExplosionSmokeEnabled = value; }
		}

		/// <summary>
		/// Changes only the pending flags; a CommitValues call is still needed.
		/// </summary>
		public void RestoreDefaults()
		{
			this.VignetteEnabled = true;
			this.BulletTrailsEnabled = true;
			this.ExplosionSmokeEnabled = true;
		}

		public bool HasPendingCommits()
		{
			return _pendingVignetteEnabled != _vignetteEnabled ||
				   _pendingBulletTrailsEnabled != _bulletTrailsEnabled ||
				   _pendingExplosionSmokeEnabled != _explosionSmokeEnabled;
		}

		public void CommitValues()
		{
			_vignetteEnabled = _pendingVignetteEnabled;
			_bulletTrailsEnabled = _pendingBulletTrailsEnabled;
			_explosionSmokeEnabled = _pendingExplosionSmokeEnabled;
		}

		public void CancelPendingValues()
		{
			_pendingVignetteEnabled = _vignetteEnabled;
			_pendingBulletTrailsEnabled = _bulletTrailsEnabled;
			_pendingExplosionSmokeEnabled = _explosionSmokeEnabled;
		}
	}
}
