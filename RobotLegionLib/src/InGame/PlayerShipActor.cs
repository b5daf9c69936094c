/*
 * The player's ship: each active frame it reads the movement stick, steers a reticule actor along
 * that aim direction, and lets the reticule target enemies. Lock-ons arrive through AddLockon, up
 * to 72 at once, each one a pooled actor placed in the in-game actor list. Pressing Fire turns
 * every lock-on into a missile and clears the list, and OnLockonChange reports the count after
 * each change. Depth moves forward in every state. A hit shakes the camera, starts rumble and
 * opens a 1.5-second window in which further damage is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using PrivaLix.Misc;
using PrivaLix.Input;
using RobotLegionLib.Sound;

namespace RobotLegionLib.InGame
{
	public class PlayerShipActor : ShipActor
	{
		/// <summary>
		/// Passed both to the reticule's targeting and to every missile fired, so the two always
		/// agree.
		/// </summary>
		const float MISSILE_DAMAGE = 1;
		/// <summary>
		/// TakeDamage sets this timer and Update counts it down.
		/// </summary>
		const float DAMAGE_INVULNERABILITY_SECONDS = 1.5f;

		const float DEPTH_MOVE_PER_SECOND = 64.0f;

		public const float MAX_X_MOVE_DISTANCE = 400.0f;
		public const float MAX_Y_MOVE_DISTANCE = 300.0f;

		/// <summary>
		/// Distance from the adjusted ship position to the reticule at full stick deflection. An
		/// aim vector of length 0.5 puts the target 75 units away.
		/// </summary>
		const float RETICULE_MOVEMENT_RANGE = 150.0f;
		/// <summary>
		/// Lerp fraction per second. At 60 fps each frame closes about 10/60, or 17%, of the
		/// remaining gap.
		/// </summary>
		const float RETICULE_MOVEMENT_RATE = 10.0f;
		const float RETICULE_DEPTH = 5.0f;
		const float RETICULE_FADE_RATE = 2.5f;

		/// <summary>
		/// AddLockon drops further requests without notice once this many are active.
		/// </summary>
		const int MAX_LOCKON_COUNT = 72;

		Vector2 _aimingDirection;

		float _currentReticuleAlpha;

		PlayerReticuleActor _playerReticule;

		/// <summary>
		/// Seconds of invulnerability left. Update clamps it at zero, which lets TakeDamage test
		/// for exactly 0.
		/// </summary>
		float _invulnerabilityTimer;

		public delegate void OnLockonChangeDelegate(int newLockonCount);
		/// <summary>
		/// Receives the new count after each added lock-on and 0 after firing.
		/// </summary>
		public OnLockonChangeDelegate OnLockonChange;

		Pool<PlayfieldSpriteActor> _playerLockOnPool;
		List<PlayerLockOnActor> _activeLockOns;

		public PlayerShipActor(AssetPackage assetPackage, Pool<PlayfieldSpriteActor> missilePool, Pool<PlayfieldSpriteActor> explosionPool, Pool<PlayfieldSpriteActor> playerLockOnPool)
			: base("PlayerShip", 10, assetPackage, null, missilePool, explosionPool)
		{
			_playerLockOnPool = playerLockOnPool;
		}

		public int MaxLockonCount
		{
			get
			{
				return MAX_LOCKON_COUNT;
			}
		}

		protected override float MoveUnitsPerSecond()
		{
			return 800.0f;
		}

		public override float DepthMovePerSecond()
		{
			return DEPTH_MOVE_PER_SECOND;
		}

		protected override string GetBaseTextureName()
		{
			return "PlayerShip0";
		}

		protected override string GetBehaviorName()
		{
			return "PlayerBehavior";
		}

		/// <summary>
		/// Keeps the ship inside ±400 by ±300. For example, (520, -10) becomes (400, -10).
		/// </summary>
		protected override void ClampDesiredPosition(ref Vector2 desiredPosition)
		{
			desiredPosition.X = MathHelper.Clamp(desiredPosition.X, -MAX_X_MOVE_DISTANCE, MAX_X_MOVE_DISTANCE);
			desiredPosition.Y = MathHelper.Clamp(desiredPosition.Y, -MAX_Y_MOVE_DISTANCE, MAX_Y_MOVE_DISTANCE);
		}

		/// <summary>
		/// Builds a fresh lock-on list and reticule each time. The reticule aims from a point
		/// offset -60 on Y from the ship.
		/// </summary>
		public override void OnCreateByPool()
		{
			base.OnCreateByPool();

			_activeLockOns = new List<PlayerLockOnActor>(256);

			_playerReticule = new PlayerReticuleActor(_assetPackage, this);
			_playerReticule.OnCreateByPool();

			this.PositionAdjust = new Vector2(0.0f, -60.0f);
		}

		public override void OnReleaseByPool()
		{
			_playerReticule.OnReleaseByPool();
			_playerReticule = null;

			base.OnReleaseByPool();
		}

		/// <summary>
		/// Calls OnCreateByPool here so the reticule exists before it is added to the same list.
		/// Alpha starts at 0, so the reticule stays hidden until the stick moves. The ship then
		/// goes straight to ACTIVE.
		/// </summary>
		public override void OnAddToActorList()
		{
			this.OnCreateByPool();

			base.OnAddToActorList();
			this.OwningList.AddActor(_playerReticule);
			_currentReticuleAlpha = 0.0f;
			_playerReticule.SpriteData.SpriteColor = new Color(_currentReticuleAlpha, _currentReticuleAlpha, _currentReticuleAlpha, _currentReticuleAlpha);

			this.RequestStateChange(ShipActor.ACTIVE);
		}

		/// <summary>
		/// Reverses OnAddToActorList: removes the reticule, then the ship, then releases pooled
		/// state.
		/// </summary>
		public override void OnRemoveFromActorList()
		{
			if (this.OwningList != null)
			{
				this.OwningList.RemoveActor(_playerReticule);
			}

			base.OnRemoveFromActorList();

			this.OnReleaseByPool();
		}


		/// <summary>
		/// Runs in every state. For example, 0.5 s adds 32 to Depth.
		/// </summary>
		public override void Update(float deltaSeconds)
		{
			base.Update(deltaSeconds);

			this.Depth += DEPTH_MOVE_PER_SECOND * deltaSeconds;
			_invulnerabilityTimer = MathHelper.Max(_invulnerabilityTimer - deltaSeconds, 0.0f);
		}

		/// <summary>
		/// Input comes first, so the reticule and targeting use this frame's aim.
		/// </summary>
		protected override void Update_ACTIVE(float deltaSeconds)
		{
			this.UpdateFromInput(deltaSeconds);
			this.UpdateReticule(deltaSeconds);

			_playerReticule.TargetEnemyActors(deltaSeconds, MISSILE_DAMAGE);
		}

		protected override void Update_DYING(float deltaSeconds)
		{
			base.Update_DYING(deltaSeconds);
			this.PositionY += 80.0f * deltaSeconds;
		}

		protected override void EnterState_DEAD()
		{
			base.EnterState_DEAD();
			SoundSystem.Play(SoundDefs.explosion_close);
		}

		protected override int GetDeathExplosionCount()
		{
			return 16;
		}

		/// <summary>
		/// The target is position + adjust + aim × 150. Alpha snaps to 1 when the stick length
		/// exceeds 0.2, or to 0 otherwise, and both position and alpha ease toward their targets.
		/// Every colour channel is set to the alpha value.
		/// </summary>
		private void UpdateReticule(float deltaSeconds)
		{
			Vector2 reticulePos = base.Position + this.PositionAdjust + _aimingDirection * RETICULE_MOVEMENT_RANGE;
			float newReticuleAlpha = _aimingDirection.Length() > 0.2f ? 1.0f : 0.0f;

			_playerReticule.PositionX = MathHelper.Lerp(_playerReticule.PositionX, reticulePos.X, RETICULE_MOVEMENT_RATE * deltaSeconds);
			_playerReticule.PositionY = MathHelper.Lerp(_playerReticule.PositionY, reticulePos.Y, RETICULE_MOVEMENT_RATE * deltaSeconds);
			_currentReticuleAlpha = MathHelper.Lerp(_currentReticuleAlpha, newReticuleAlpha, RETICULE_FADE_RATE * deltaSeconds);
			_playerReticule.SpriteData.SpriteColor = new Color(_currentReticuleAlpha, _currentReticuleAlpha, _currentReticuleAlpha, _currentReticuleAlpha);
		}

		private void UpdateFromInput(float deltaSeconds)
		{
			InputMap inputMap = BriririoEngineComponent.Instance.InputMap;

			// Movement and aim share one stick, so the reticule always leads the ship's travel.
			_movementDirection = inputMap.GetVector2(ItanoGlobals.MainControllerIndex, "Movement");
			_aimingDirection = _movementDirection;

			if (inputMap.IsButtonPressed(ItanoGlobals.MainControllerIndex, "Fire"))
			{
				this.FireAtEnemies();
			}
		}

		/// <summary>
		/// Nothing checks for duplicate targets, so one enemy can hold several lock-ons and later
		/// draw several missiles.
		/// </summary>
		public void AddLockon(EnemyShipActor target)
		{
			if (_activeLockOns.Count < MAX_LOCKON_COUNT)
			{
				PlayerLockOnActor lockOn = (PlayerLockOnActor)_playerLockOnPool.GetFreeItem();
				lockOn.Target = target;
				ItanoGlobals.InGameMain.ActorList.AddActor(lockOn);
				_activeLockOns.Add(lockOn);

				if (OnLockonChange != null)
				{
					OnLockonChange(_activeLockOns.Count);
				}
			}
		}

		/// <summary>
		/// With no lock-ons this does nothing, and the attack counter is not incremented. Each
		/// lock-on yields one missile with a random rotation from 0 to 359. The lock-on stays
		/// attached to its missile but leaves the actor list, and the list is cleared only after
		/// the loop.
		/// </summary>
		private void FireAtEnemies()
		{
			if (_activeLockOns.Count > 0)
			{
				ItanoGlobals.InGameMain.Spawner.PlayerAttackCount++;

				foreach (PlayerLockOnActor lockOn in _activeLockOns)
				{
					SoundSystem.Play(SoundDefs.missile);

					PlayerMissileActor missile = (PlayerMissileActor)_missilePool.GetFreeItem();
					missile.SpriteData.RotationDegrees = ItanoGlobals.RNG.Next(0, 360);
					missile.LockOnActor = lockOn;
					missile.Damage = MISSILE_DAMAGE;
					ItanoGlobals.InGameMain.ActorList.AddActor(missile);
					missile.FireAtTarget(base.Position, this.Depth, lockOn.Target);

					ItanoGlobals.InGameMain.ActorList.RemoveActor(lockOn);
				}

				_activeLockOns.Clear();

				if (OnLockonChange != null)
				{
					OnLockonChange(_activeLockOns.Count);
				}
			}
		}

		public override void TakeDamage(float damage)
		{
			// Damage only applies when the timer is exactly zero. A surviving hit shakes at 0.5
			// and a fatal one at 1.0.
			if (_invulnerabilityTimer == 0)
			{
				base.TakeDamage(damage);
				ItanoGlobals.InGameMain.Camera.SetShake(_currentHp > 0 ? 0.5f : 1.0f, 8);
				ItanoGlobals.StartVibration(InGameVibrationType.Strong);
				_invulnerabilityTimer = DAMAGE_INVULNERABILITY_SECONDS;
			}
		}

		/// <summary>
		/// In trial mode the shields stay as they are; otherwise HP returns to maximum and
		/// listeners are notified.
		/// </summary>
		public void RestoreShields()
		{
			if (!CurrentProfileHandler.IsTrialMode())
			{
				_currentHp = this.GetMaxHp();
				if (OnHpChange != null)
				{
					OnHpChange(_currentHp);
				}
			}
		}
	}
}
