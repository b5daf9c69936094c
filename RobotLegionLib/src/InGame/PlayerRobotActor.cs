/*
 * Controls the player's robot. Every frame it reads the movement and aiming sticks, fires from two
 * barrels, and tracks HP, regeneration, touch damage and the puddle slow. Whenever the actor is
 * added to the actor list, it re-reads the saved upgrade levels. When hurt, it fades in a red
 * wound overlay on the HUD, updates the health counter and meter, and counts each hit in the
 * session stats. Fired volleys are numbered and kept in a live list until their bullets report a
 * hit. That list drives the session's PlayerHasLiveVolleys flag. SetHealthCounter must be called
 * before any damage or healing, because both update the counter and meter.
 */
#region using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Input;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using RobotLegionLib.Sound;
#endregion

namespace RobotLegionLib.InGame {
	public class PlayerRobotActor : RobotActor {
		/// <summary>
		/// TakeTouchDamage waits at least this many seconds between hits from touching enemies.
		/// </summary>
		private const float TOUCH_DAMAGE_INTERVAL = 0.5f;
		/// <summary>
		/// The wound overlay fades over this many seconds. PuddleCollision also uses it as the
		/// length of the slow.
		/// </summary>
		private const float WOUND_HUD_DISPLAY_SECONDS = 0.2f;
		/// <summary>
		/// While slowed, movement speed is multiplied by this, so a speed of 150 becomes 60.
		/// </summary>
		private const float SLOWING_FACTOR = 0.4f;
		
		/// <summary>
		/// The barrel offsets are in the robot's local space. FireLeft and FireRight rotate them by
		/// the sprite rotation before spawning a bullet.
		/// </summary>
		private Vector2 _leftBarrel = new Vector2(5.0f, -15.0f);
		private Vector2 _rightBarrel = new Vector2(5.0f, 15.0f);

		private float _touchDamageTimer;
		
		private bool _isVictorious;
		
		private float _woundingStartAlpha;
		private SpriteRenderingData _woundedHud;
		private float _woundedHudSeconds;
		
		private float _magnetStrength;
		
		/// <summary>
		/// A value of -1 turns regeneration off. Any other value is the number of seconds between
		/// 1-HP heals.
		/// </summary>
		private float _regenerationTime;
		private float _regenerationCounter;
		
		private float _slowCounter;
		
		/// <summary>
		/// The number given to the next volley. _liveVolleys holds the numbers of volleys not yet
		/// reported as hits.
		/// </summary>
		private int _volleyIndex;
		private List<int> _liveVolleys;

		private CounterSpriteActor _playerHealthCounter;
		private MeterSpriteActor _playerHealthMeter;
		private InGameSessionStats _sessionStats;

		public PlayerRobotActor(AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, InGameSessionStats sessionStats, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator) : 
				base("PlayerRobot", "Hero", assetPackage, explosionPool, sparkGenerator, fizzleGenerator) {
			_instantMovementUpdate = true;
			_instantAimingUpdate = true;
			_sessionStats = sessionStats;
			
			_magnetStrength = 25.0f;
			// Regeneration is off until OnCreateByPool reads the upgrade.
			_regenerationTime = -1.0f;
			_regenerationCounter = 0.0f;
		}
		
		public float CashMagnetDistance { 
			// After MarkVictory the range becomes 50000, which pulls in cash from any distance.
			get { return (!_isVictorious) ? _magnetStrength : 50000.0f; }
		}
		
		public override void OnCreateByPool() {
			base.OnCreateByPool();
			
			// Each upgrade switch below maps a saved level to a value. A level with no case leaves
			// the value unchanged from before.
			int legsUpgrade = RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.Speed].Level;
			switch(legsUpgrade) {
			case 0:
				_robotParameter.MovementSpeed = 150.0f;
				break;
			case 1:
				_robotParameter.MovementSpeed = 180.0f;
				break;
			case 2:
				_robotParameter.MovementSpeed = 210.0f;
				break;
			case 3:
				_robotParameter.MovementSpeed = 240.0f;
				break;
			case 4:
				_robotParameter.MovementSpeed = 270.0f;
				break;
			}
			
			int hullUpgrade = RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.Armor].Level;
			switch(hullUpgrade) {
			case 0:
				_robotParameter.Hp = 200;
				break;
			case 1:
				_robotParameter.Hp = 250;
				break;
			case 2:
				_robotParameter.Hp = 300;
				break;
			case 3:
				_robotParameter.Hp = 350;
				break;
			case 4:
				_robotParameter.Hp = 400;
				break;
			}
			
			int magnetUpgrade = RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.CashMagnet].Level;
			switch(magnetUpgrade) {
			case 0:
				_magnetStrength = 25.0f;
				break;
			case 1:
				_magnetStrength = 70.0f;
				break;
			case 2:
				_magnetStrength = 100.0f;
				break;
			case 3:
				_magnetStrength = 130.0f;
				break;
			case 4:
				_magnetStrength = 160.0f;
				break;
			}
			
			// Levels 1 to 3 heal 1 HP every 1, 0.5 or 0.25 seconds. Level 0 sets -1, which
			// UpdateHealth treats as off.
			int regenerationUpgrade = RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.Regeneration].Level;
			switch(regenerationUpgrade) {
			case 0:
				_regenerationTime = -1.0f;
				break;
			case 1:
				_regenerationTime = 1.0f;
				break;
			case 2: 
				_regenerationTime = 0.5f;
				break;
			case 3: 
				_regenerationTime = 0.25f;
				break;
			}
			
			int multiShotUpgrade = RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.Multishot].Level;
			switch(multiShotUpgrade) {
			case 0:
				_multiShotCount = 0;
				break;
			case 1: 
				_multiShotCount = 1;
				break;
			case 2: 
				_multiShotCount = 2;
				break;
			}
			
			// The multiplier speeds up playback of both firing keyframe sequences. At level 3 they
			// play twice as fast.
			float fireRateMultiplier = 1.0f;
			switch(RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.RateOfFire].Level) {
			case 0:
				fireRateMultiplier = 1.0f; 
				break;
			case 1:
				fireRateMultiplier = 1.2f; 
				break;
			case 2:
				fireRateMultiplier = 1.5f; 
				break;
			case 3:
				fireRateMultiplier = 2.0f; 
				break;
			case 4:
				fireRateMultiplier = 3.0f; 
				break;
			}
			
			// These explicit casts throw InvalidCastException if the behavior's nodes with these
			// names are of another type.
			SetPropertyFromTextureSequenceNode firingNode = (SetPropertyFromTextureSequenceNode)base.Behavior.GetFirstNodeByName("FiringNode");
			ActionSequenceNode firingActionNode = (ActionSequenceNode)base.Behavior.GetFirstNodeByName("FiringActionNode");
			firingNode.KeyframeSequence.SetPlaybackSpeed(fireRateMultiplier);
			firingActionNode.KeyframeSequence.SetPlaybackSpeed(fireRateMultiplier);
			
            // A new wound sprite is built on every call. OnAddToActorList depends on this running
            // before it adds _woundedHud to the HUD index.
            _woundedHud = SpriteRenderingData.Create(SpatialItemType.Static,
                                                     BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("Wounding"),
                                                     Vector2.Zero,
                                                     1.0f,
                                                     0.8f);
		}
			
		public override void OnReleaseByPool() {
			base.OnReleaseByPool();
		}
		
		/// <summary>
		/// OnCreateByPool runs first so the upgrade stats and the wound sprite are fresh before the
		/// per-life state is reset and the sprite is registered.
		/// </summary>
		public override void OnAddToActorList() {
			OnCreateByPool();
			
			_isVictorious = false;
			
			_touchDamageTimer = 0.0f;
			
			_woundedHudSeconds = 0.0f; 
			_woundingStartAlpha = 0.0f;
			
			_volleyIndex = 0;
			// A new list is made on every add, so volleys from an earlier life are forgotten.
			_liveVolleys = new List<int>(512);
			
			// add wounding HUD image
			BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(_woundedHud);
			// The overlay starts fully transparent until the first hit.
			SetWoundHudAlpha(0.0f);
			
			base.OnAddToActorList();
		}
		
		/// <summary>
		/// The HUD sprite is removed before the base teardown, and the pool-release step comes
		/// last. This mirrors the order used when adding.
		/// </summary>
		public override void OnRemoveFromActorList() {
			// release wounding HUD image
			BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_woundedHud);
			
			base.OnRemoveFromActorList();
			
			OnReleaseByPool();
		}
		
		/// <summary>
		/// Per-frame work while idle: input first, then timers, the wound fade, regeneration and
		/// the slow countdown.
		/// </summary>
		private void Update_IDLE(float deltaSeconds) {
			UpdateFromInput(deltaSeconds);
			UpdateTouchTimer(deltaSeconds);
			UpdateWoundHud(deltaSeconds);
			UpdateHealth(deltaSeconds);
			UpdateSlowCounter(deltaSeconds);
		}
		
		/// <summary>
		/// The base walking update runs first. The clamp comes last, so the position produced this
		/// frame stays inside the battlefield.
		/// </summary>
		protected override void Update_WALKING(float deltaSeconds) {
			base.Update_WALKING(deltaSeconds);
			
			UpdateFromInput(deltaSeconds);
			UpdateTouchTimer(deltaSeconds);
			UpdateWoundHud(deltaSeconds);
			UpdateHealth(deltaSeconds);
			UpdateSlowCounter(deltaSeconds);
			
			ClampPlayerPosition();
		}
		
		protected override void EnterState_DYING() {
			RobotGlobals.StartVibration(InGameVibrationType.Strong);
			base.EnterState_DYING();
		}
		
		protected override float GetMovementSpeed() {
			// Any time left on _slowCounter applies SLOWING_FACTOR.
			return (_slowCounter == 0.0f) ? _robotParameter.MovementSpeed : _robotParameter.MovementSpeed * SLOWING_FACTOR;
		}
		
		/// <summary>
		/// Only one heal happens per frame. The surplus carries over: with a period of 0.25 and a
		/// frame of 0.3, the counter ends at 0.05 after healing 1 HP.
		/// </summary>
		private void UpdateHealth(float deltaSeconds) {
			if(_regenerationTime != -1.0f) {
				_regenerationCounter += deltaSeconds;
				if(_regenerationCounter >= _regenerationTime) {
					_regenerationCounter -= _regenerationTime; // intended to preserve overlapped time
					HealDamage(1);	
				}
			}
		}
		
		/// <summary>
		/// The counter counts down and stops at 0, so GetMovementSpeed's equality test against 0
		/// ends the slow.
		/// </summary>
		private void UpdateSlowCounter(float deltaSeconds) {
			if(_slowCounter > 0.0f) {
				_slowCounter -= deltaSeconds;
				if(_slowCounter < 0.0f)
					_slowCounter = 0.0f;
			}
		}
		
		/// <summary>
		/// Both sticks are read from the main controller every frame. A movement length over 0.25
		/// also sets the session's PlayerHasMoved flag.
		/// </summary>
		private void UpdateFromInput(float deltaSeconds) {
			InputMap inputMap = BriririoEngineComponent.Instance.InputMap;
			
			SetMovementDirection(inputMap.GetVector2(RobotGlobals.MainControllerIndex, "Movement"));
			SetAimingDirection(inputMap.GetVector2(RobotGlobals.MainControllerIndex, "Aiming")); 
			
			// sniff out the 'player has acted' tutorial state 
			if(_movementDirection.Length() > 0.25f)
				RobotGlobals.InGameMain.SessionStats.PlayerHasMoved = true;
		}
		
		/// <summary>
		/// _isFiring stays true once the aiming stick passes 0.25. Only FinishFire clears it, and
		/// only after the stick is released.
		/// </summary>
		protected override void SetAimingDirection(Vector2 aimingDirection) {
			_targetAimingDirection = aimingDirection;
			_isFiring = _isFiring || _targetAimingDirection.Length() > 0.25f;
		}
		
		/// <summary>
		/// The battlefield is centred on the origin. With a width of 1000, X is held within -500 to
		/// 500.
		/// </summary>
		private void ClampPlayerPosition() {
			Position = new Vector2(MathHelper.Clamp(PositionX, RobotGlobals.InGameMain.Battlefield.Width * -0.5f, RobotGlobals.InGameMain.Battlefield.Width * 0.5f), 
			                       MathHelper.Clamp(PositionY, RobotGlobals.InGameMain.Battlefield.Height * -0.5f, RobotGlobals.InGameMain.Battlefield.Height * 0.5f));
		}
		
		/// <summary>
		/// The timer may go slightly below zero. TakeTouchDamage only checks &lt;= 0.
		/// </summary>
		private void UpdateTouchTimer(float deltaSeconds) {
			if(_touchDamageTimer > 0.0f)
				_touchDamageTimer -= deltaSeconds;
		}
		
		protected override int GetVolleyIndex() {
			return _volleyIndex;
		}
		
		/// <summary>
		/// List.Remove drops the first matching number. It does nothing if the number is absent, so
		/// a volley that reports twice is harmless.
		/// </summary>
		public override void BulletReportHit(int volleyIndex) {
			_liveVolleys.Remove(volleyIndex);
			RobotGlobals.InGameMain.SessionStats.PlayerHasLiveVolleys = _liveVolleys.Count > 0;
		}
		
		/// <summary>
		/// The Fire methods call this after SpawnBullet, so the number recorded here is the one
		/// GetVolleyIndex returned until now. Later volleys get higher numbers.
		/// </summary>
		private void IncrementVolley() {
			_liveVolleys.Add(_volleyIndex);
			_volleyIndex++;
			RobotGlobals.InGameMain.SessionStats.PlayerHasLiveVolleys = _liveVolleys.Count > 0;
		}
		
		/// <summary>
		/// The pool factory makes HeroBulletActor instances, so each pooled bullet applies the
		/// Damage upgrade when created.
		/// </summary>
		protected override BulletActor CreateBullet() {
			BulletActor bullet = new HeroBulletActor(_bulletPool, _assetNameBase, _assetPackage, _fizzleGenerator); 
			
			return bullet;
		}

		/// <summary>
		/// Each barrel shot counts as its own volley in _liveVolleys.
		/// </summary>
		public void FireLeft() {
			SoundSystem.Play(SoundDefs.hero_shoot);
			SpawnBullet(MathUtil.RotateVector2(_leftBarrel, SpriteData.Rotation));
			IncrementVolley();
		}
		
		public void FireRight() {
			SoundSystem.Play(SoundDefs.hero_shoot);
			SpawnBullet(MathUtil.RotateVector2(_rightBarrel, SpriteData.Rotation));
			IncrementVolley();
		}
		
		/// <summary>
		/// Firing stops only if the aiming stick is inside the 0.25 dead zone. Otherwise
		/// SetAimingDirection would set it again anyway.
		/// </summary>
		public void FinishFire() {
			if(_targetAimingDirection.Length() <= 0.25f) {
				_isFiring = false;
			}
		}
		
		/// <summary>
		/// Alpha is start minus (1 − remaining / 0.2). With a start of 0.5 and 0.1 seconds left,
		/// that is 0.5 − 0.5 = 0.
		/// </summary>
		private void UpdateWoundHud(float deltaSeconds) {
			if(_woundedHudSeconds > 0.0f) {
				_woundedHudSeconds -= deltaSeconds;
				if(_woundedHudSeconds < 0.0f)
					_woundedHudSeconds = 0.0f;
			
				SetWoundHudAlpha(_woundingStartAlpha - (1.0f - (_woundedHudSeconds / WOUND_HUD_DISPLAY_SECONDS)));
			}
		}
		
		private void SetWoundHudAlpha(float woundAlpha) {
			_woundedHud.SpriteColor = Color.White * woundAlpha;
		}
		
		public void SetHealthCounter(CounterSpriteActor counterSprite, MeterSpriteActor meterSprite) {
			_playerHealthCounter = counterSprite;
			_playerHealthCounter.SetValue(CurrentHp);
			_playerHealthMeter = meterSprite;
			_playerHealthMeter.MeterValue = (float)CurrentHp / (float)MaxHp;
		}
		
		/// <summary>
		/// The displays are refreshed only for a positive heal, and these fields must already be
		/// set by SetHealthCounter.
		/// </summary>
		protected override void HealDamage(int healAmount) {
			base.HealDamage(healAmount);
			
			if(healAmount > 0) {
				_playerHealthCounter.SetValue(CurrentHp);
				_playerHealthMeter.MeterValue = (float)CurrentHp / (float)MaxHp;
			}
		}
		
		/// <summary>
		/// A zero or negative amount skips the stats, vibration, HUD update and wound fade.
		/// </summary>
		public override void TakeDamage(int damageAmount, Vector2 collisionPosition, Vector2 collisionNormal) {
			base.TakeDamage(damageAmount, collisionPosition, collisionNormal);
			
			if(damageAmount > 0) {
				RobotGlobals.InGameMain.SessionStats.HitsTaken++;
				RobotGlobals.StartVibration(InGameVibrationType.Weak);
				_playerHealthCounter.SetValue(CurrentHp);
				_playerHealthMeter.MeterValue = (float)CurrentHp / (float)MaxHp;
				
				// The overlay gets stronger as HP drops. At 50 of 200 HP the start alpha is 1 −
				// 0.25 = 0.75.
				_woundingStartAlpha = 1.0f - MathHelper.Clamp((float)CurrentHp / (float)MaxHp, 0.0f, 1.0f);
				_woundedHudSeconds = WOUND_HUD_DISPLAY_SECONDS;
			}
		}
		
		protected override int GetDamageSparkCount() {
			return 20;
		}
		
		/// <summary>
		/// Each test matches the exact type or a subclass. Mines match only the exact MineActor
		/// type.
		/// </summary>
		public override void OnCollision(Actor collider, Vector2 collisionNormal) {
			if(collider.GetType() == typeof(BulletActor) || collider.GetType().IsSubclassOf(typeof(BulletActor))) {
				BulletActor bullet = (BulletActor)collider;
				TakeDamage(bullet.Damage, collider.Position, bullet.Direction);
			}
			else if(collider.GetType() == typeof(EnemyRobotActor) || collider.GetType().IsSubclassOf(typeof(EnemyRobotActor))) {
				EnemyRobotActor enemy = (EnemyRobotActor)collider;
				
				if(!enemy.Invulnerable) {
					enemy.OnPlayerTouch(); // before harm, as it may be a suicide bomber
					TakeTouchDamage(enemy.TouchDamage, enemy);
				}
			}
			else if(collider.GetType() == typeof(MineActor)) {
				((MineActor)collider).OnPlayerTouch();
				// Mine damage uses the robot's own position and a fixed UnitY normal, not the
				// mine's.
				TakeDamage(((MineActor)collider).Damage, Position, Vector2.UnitY);
			}
		}
		
		/// <summary>
		/// A continuous touch deals damage at most once per TOUCH_DAMAGE_INTERVAL, that is every
		/// 0.5 seconds.
		/// </summary>
		public void TakeTouchDamage(int touchDamage, Actor inflicter) {
			if(_touchDamageTimer <= 0.0f) {
				TakeDamage(touchDamage, Position, GetColliderNormal(inflicter));
				_touchDamageTimer = TOUCH_DAMAGE_INTERVAL;
			}
		}
		
		/// <summary>
		/// The cash value is added to the session stats before the cash actor is told it was picked
		/// up.
		/// </summary>
		public void CashCollision(CashActor cash) {
			SoundSystem.Play(SoundDefs.cash_pickup);
			_sessionStats.CollectedCash += cash.CashValue;
			cash.PickedUpBy(this);
		}
		
		/// <summary>
		/// Each contact restarts the slow at full length instead of adding to it.
		/// </summary>
		public void PuddleCollision(PuddleActor puddle) {
			_slowCounter = WOUND_HUD_DISPLAY_SECONDS;
		}
		
		public void MarkVictory() {
			_isVictorious = true;
		}
		
		#region RobotActor Abstract

		/// <summary>
		/// A dynamic body, so the physics world moves it and resolves its collisions.
		/// </summary>
		protected override BodyType GetCollisionBodyType() {
			return BodyType.Dynamic;
		}
		
		protected override SoundDefs GetHitSound() {
			return SoundDefs.hit_to_hero;
		}
		
		protected override SoundDefs GetExplosionSound() {
			return SoundDefs.hero_explosion;
		}
		
		protected override float GetBodySpriteDepth() {
			return 0.3f;
		}
		
		protected override float GetLegSpriteDepth() {
			return 0.35f;
		}
		
		/// <summary>
		/// 0x0002 is the player category. HeroBulletActor's mask of 0x0004 leaves it out.
		/// </summary>
		protected override ushort GetCollisionCategoryBits() {
			return 0x0002;
		}
		#endregion
	}
}
