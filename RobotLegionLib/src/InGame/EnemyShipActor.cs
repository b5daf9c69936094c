/*
 * Runs one enemy ship through a cycle of states. In spawning it glides from far depth toward the
 * player over a quarter second. In active it weaves on sine waves, and after two seconds it
 * switches to firing. In firing it either sprays a salvo along a curve picked from the spawner or
 * shoots at the player every 0.2 s, then goes back to active. Speeds, max HP and salvo settings
 * come from outside through setters. The ship also gathers lock-on points from the player's
 * reticule, keeps the list of player lock-ons aimed at it, and tells its spawner when it dies.
 */
using System;
using System.Collections.Generic;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;
using RobotLegionLib.Sound;

namespace RobotLegionLib.InGame {
	public class EnemyShipActor : ShipActor {
		/// <summary>
		/// Extra state added on top of the base ship states; it is registered with CacheActorState
		/// in the constructor.
		/// </summary>
		private static ActorState ACTIVE_FIRING = new ActorState("ACTIVE_FIRING");
		
		/// <summary>
		/// Seconds the spawn glide takes; it also sizes how far ahead of the player the engage
		/// depth is placed.
		/// </summary>
		private const float TIME_TO_ENGAGE = 0.25f;
		/// <summary>
		/// Spawn, engage and stop depths are offsets added to the player ship's current depth, not
		/// absolute depths.
		/// </summary>
		private const float SPAWN_DEPTH = 400.0f;
		private const float ENGAGE_DEPTH = 60.0f;
		private const float STOP_DEPTH = 30.0f;
		/// <summary>
		/// Half-extents of the area the ship weaves in (±400, ±300); they also scale the salvo
		/// curve's 0..1 ratios into positions.
		/// </summary>
		private const float ATTACK_AREA_WIDTH = 400f;
		private const float ATTACK_AREA_HEIGHT = 300f;
		private const float ATTACK_AREA_Y_OFFSET = 0f;

		private float _trigTimer;
		private float _sinSpeedFactorX;
		private float _sinSpeedFactorY;
		private float _stateTimer;
		private int _lastFiredSalvoIndex;
		private float _depthMoveSpeed;
		private float _moveUnitsPerSecond;
		private EnemyShipType _shipType;
		private string _baseTextureName;
		private string _behaviorName;
		private float _maxHp;
		
		
		private PlayerShipActor _playerShip;
		private EnemySpawner _owningSpawner;
		private bool _targetsPlayer;
		private float _targetPlayerFireTimer;
		
		private Curve _firingCurve;
		private float _currentLockonPoints;
		private float _engageTimer;
		private float _spawnDepth;
		private float _engageDepth;
		private float _salvoFiringTime;
		private float _salvoStartX;
		private float _salvoEndX;
		private int _salvoSize;
		private float _nextAttackTime;

		/// <summary>
		/// Player lock-ons currently aimed at this ship; LockonCount reads its size.
		/// </summary>
		private List<PlayerLockOnActor> _incomingLockons;
		
		public EnemyShipActor(EnemyShipType shipType, float depth, AssetPackage assetPackage, Pool<PlayfieldSpriteActor> owningPool, 
		                      EnemySpawner owningSpawner, PlayerShipActor playerShip, Pool<PlayfieldSpriteActor> missilePool, 
		                      Pool<PlayfieldSpriteActor> explosionPool)
			: base("Enemy" + owningPool.Items.Count, depth, assetPackage, owningPool, missilePool, explosionPool) {
			_shipType = shipType;
			_playerShip = playerShip;
			_owningSpawner = owningSpawner;
			// A ship type outside these three cases leaves both names null.
			switch (_shipType) {
				case EnemyShipType.Fighter:
					_baseTextureName = "EnemyShip1-0";
					_behaviorName = "Enemy1Behavior";
					break;
				case EnemyShipType.Destroyer:
					_baseTextureName = "EnemyShip2-0";
					_behaviorName = "Enemy2Behavior";
					break;
				case EnemyShipType.Seeker:
					_baseTextureName = "EnemyShip3-0";
					_behaviorName = "Enemy3Behavior";
					break;
			}
			
			CacheActorState(ACTIVE_FIRING);
		}
		
		public int ScoreValue {
			// Five points per max HP, truncated toward zero first; e.g. max HP 3.5 gives 5 * 3 =
			// 15.
			get {return 5 * (int)GetMaxHp();}
		}
		
		public bool TargetsPlayer {
			get {return _targetsPlayer;}
			set {_targetsPlayer = value;}
		}
		
		public static float SPAWN_AREA_WIDTH {
			get {return 600.0f;}
		}
		
		public static float SPAWN_AREA_HEIGHT {
			get {return 400.0f;}
		}
		
		public float DepthMoveSpeed {
			set {_depthMoveSpeed = value;}
		}
		
		public float MovementSpeed {
			set {_moveUnitsPerSecond = value;}
		}
		
		public int LockonCount {
			get {return _incomingLockons.Count;}
		}
		public float MaxHp {
			set {_maxHp = value;}
		}
		
		public static int EnemyTypeCount {
			// Number of values defined in EnemyShipType.
			get {return EnumUtil.GetValues(typeof(EnemyShipType)).Length;}
		}
		
		public float SalvoFiringTime {
			get {return _salvoFiringTime;}
			set {_salvoFiringTime = value;}
		}
		
		public float SalvoStartX {
			get {return _salvoStartX;}
			set {_salvoStartX = value;}
		}
		
		public float SalvoEndX {
			get {return _salvoEndX;}
			set {_salvoEndX = value;}
		}
		
		public int SalvoSize {
			get {return _salvoSize;}
			set {_salvoSize = value;}
		}
		
		
		public override void OnCreateByPool() {
			base.OnCreateByPool();
			// The list is only created here, so LockonCount and the lock-on methods need
			// OnCreateByPool to have run first.
			_incomingLockons = new List<PlayerLockOnActor>(16);
		}
		
		protected override string GetBaseTextureName() {
			return _baseTextureName;
		}
		
		protected override string GetBehaviorName() {
			return _behaviorName;
		}

		
		/// <summary>
		/// No dead zone, so every movement direction set by MoveEnemyShip is used as it is.
		/// </summary>
		protected override float InputDeadZone() {
			return 0.0f;
		}
		
		public override float DepthMovePerSecond() {
			return _depthMoveSpeed;
		}
		
		public override float GetMaxHp() {
			return _maxHp;
		}

		protected override float MoveUnitsPerSecond() {
			return _moveUnitsPerSecond;
		}
		
		public override void Update(float deltaSeconds) {
			base.Update(deltaSeconds);
			// Once the ship comes within STOP_DEPTH of the player, it takes the player's depth
			// speed so the gap stops shrinking.
			Depth += DepthMovePerSecond() * deltaSeconds;
			if (Depth <= _playerShip.Depth + STOP_DEPTH) {
				_depthMoveSpeed = _playerShip.DepthMovePerSecond();
			}
		}


		protected override void EnterState_SPAWNING() {
			base.EnterState_SPAWNING();
			// Spawns SPAWN_DEPTH beyond the player and remembers that depth as the start of the
			// glide.
			Depth = _spawnDepth =_playerShip.Depth + SPAWN_DEPTH;
			// The target depth adds how far the player moves during the glide; e.g. player at 100
			// moving 40/s gives 100 + 60 + 40 * 0.25 = 170.
			_engageDepth = _playerShip.Depth + ENGAGE_DEPTH + (_playerShip.DepthMovePerSecond() * TIME_TO_ENGAGE);
			_engageTimer = TIME_TO_ENGAGE;
		}

		protected override void Update_SPAWNING(float deltaSeconds) {
			_engageTimer -= deltaSeconds;
			// The blend runs from 0 to 1 as the timer counts down from 0.25 to 0, easing the ship
			// from spawn depth to engage depth.
			Depth = MathHelper.SmoothStep(_spawnDepth, _engageDepth, 1.0f - (_engageTimer / TIME_TO_ENGAGE));
			if (_engageTimer <= 0.0f) {
				RequestStateChange(ShipActor.ACTIVE);
			}
		}
		
		protected override void EnterState_ACTIVE() {
			base.EnterState_ACTIVE();
			_stateTimer = 0.0f;
			// The first attack comes two seconds after the ship becomes active.
			_nextAttackTime = 2.0f;
			// Each axis gets its own random sine rate in [1, 3), so ships weave on different,
			// non-repeating-looking paths.
			_sinSpeedFactorX = 1f + 2f * (float)ItanoGlobals.RNG.NextDouble();
			_sinSpeedFactorY = 1f + 2f * (float)ItanoGlobals.RNG.NextDouble();
		}

		protected override void Update_ACTIVE(float deltaSeconds) {
			MoveEnemyShip(deltaSeconds);
			_stateTimer += deltaSeconds;
			if (_stateTimer >= _nextAttackTime)
	    	{
	    		RequestStateChange(ACTIVE_FIRING);
	    	}
		}
		
		private void EnterState_ACTIVE_FIRING() {
			_stateTimer = 0.0f;
			_lastFiredSalvoIndex = 0;
			_targetPlayerFireTimer = 0.0f;
			// Ships that target the player drop any curve from an earlier use, so they fire at the
			// player directly.
			_firingCurve = null;
			if (!_targetsPlayer)
			{
				// Next(0, Count) picks an index in [0, Count), so the spawner needs at least one
				// curve here.
				_firingCurve = _owningSpawner.FireCurves[ItanoGlobals.RNG.Next(0, _owningSpawner.FireCurves.Count)];
			}
		}
		
		private void Update_ACTIVE_FIRING(float deltaSeconds)
		{
			MoveEnemyShip(deltaSeconds);
			_stateTimer += deltaSeconds;
			if (_firingCurve != null)
			{
				// Fraction of the firing time that has passed, capped at 1, so by the end every
				// shot of the salvo has gone out.
				float stateTimerRatio = MathHelper.Clamp(_stateTimer / SalvoFiringTime, 0.0f, 1.0f);
				// Fires every shot whose turn came since the last frame; e.g. size 5, firing time
				// 1 s, timer 0.3 s gives 5 * 0.3 = 1.5, so shots 0 and 1 go out.
				for (int salvoIndex = _lastFiredSalvoIndex; salvoIndex < SalvoSize * stateTimerRatio; ++salvoIndex)
				{
					// A salvo size of 1 fires at ratio 0; with 5 the ratios are 0, 0.25, 0.5, 0.75
					// and 1.
					float curveXRatio = salvoIndex / (float)Math.Max(_salvoSize - 1, 1);
					// Shots are spread evenly along the curve's x range from SalvoStartX to
					// SalvoEndX.
					float xPos = MathHelper.Lerp(SalvoStartX, SalvoEndX, curveXRatio);
					// The curve maps each x to a y ratio; both are then scaled into the attack
					// area.
					float yRatio = _firingCurve.Evaluate(xPos);
					AttackPosition(new Vector2(xPos * ATTACK_AREA_WIDTH, (yRatio * ATTACK_AREA_HEIGHT) + ATTACK_AREA_Y_OFFSET));
					// Remembering the next index keeps each shot from firing twice in later
					// frames.
					_lastFiredSalvoIndex = salvoIndex + 1;
				}
			}
			else
			{
				_targetPlayerFireTimer += deltaSeconds;
				if (_targetPlayerFireTimer >= 0.2f)
				{
					AttackPlayer();
					// Subtracting 0.2 instead of resetting keeps the extra time, so the average
					// rate stays at five shots per second; at most one shot fires per frame.
					_targetPlayerFireTimer -= 0.2f;
				}
			}
			
			// Both firing modes last SalvoFiringTime seconds, then return to ACTIVE, which
			// restarts the two-second wait.
			if (_stateTimer >= SalvoFiringTime)
	    	{
	    		RequestStateChange(ACTIVE);
	    	}
		}
		private void MoveEnemyShip(float deltaSeconds)
		{
			_trigTimer += deltaSeconds;
			// Wraps the timer so it never grows without limit.
			if (_trigTimer > 1000.0f) {
				_trigTimer -= 1000f;
			}
			// Each axis follows its own sine wave, giving a weaving path in the range -1..1.
			_movementDirection.X = (float)Math.Sin(_trigTimer * _sinSpeedFactorX);
			_movementDirection.Y = (float)Math.Sin(_trigTimer * _sinSpeedFactorY);
			// Past the area edge, the sine value is replaced with a push straight back toward the
			// middle.
			if ((SpriteData.Position.X > ATTACK_AREA_WIDTH)) {
				_movementDirection.X = -1f;
			} else if ((SpriteData.Position.X < (-ATTACK_AREA_WIDTH))) {
				_movementDirection.X = 1f;
			}
			if ((SpriteData.Position.Y > ATTACK_AREA_HEIGHT)) {
				_movementDirection.Y = -1f;
				return;
			}
			if ((SpriteData.Position.Y < (-ATTACK_AREA_HEIGHT))) {
				_movementDirection.Y = 1f;
			}
		}
		
		protected override void EnterState_DYING() {
			base.EnterState_DYING();
			// Falls with a random sideways drift in [-1, 1), downward Y, and half the depth speed
			// it had.
			_movementDirection.X = (float)ItanoGlobals.RNG.NextDouble() * 2.0f - 1.0f;
			_movementDirection.Y = 1.0f;
			_depthMoveSpeed *= 0.5f;
		}
		
		protected override float SetDyingTimer() {
			return 0.0f;
		}
		
		protected override void EnterState_DEAD() {
			// The spawner hears of the death before the base class handles the DEAD state.
			_owningSpawner.OnEnemyDeath(this);
			base.EnterState_DEAD();
		}

		private void AttackPlayer() {
			// No missile is launched once the player has no HP left.
			if (_playerShip.CurrentHp > 0f) {
				MissileActor attackMissile = (MissileActor)_missilePool.GetFreeItem();
				attackMissile.SpriteData.RotationDegrees = ItanoGlobals.RNG.Next(0, 360);
				attackMissile.Damage = 1;
				// The missile is taken from the shared pool and added to the actor list before it
				// is launched.
				ItanoGlobals.InGameMain.ActorList.AddActor(attackMissile);
				attackMissile.FireAtTarget(this.Position, this.Depth, _playerShip);
			}
		}
		
		private void AttackPosition(Vector2 attackPosition) {
			if (_playerShip.CurrentHp > 0f) {
				MissileActor attackMissile = (MissileActor)_missilePool.GetFreeItem();
				attackMissile.SpriteData.RotationDegrees = ItanoGlobals.RNG.Next(0, 360);
				attackMissile.Damage = 1;
				ItanoGlobals.InGameMain.ActorList.AddActor(attackMissile);
				attackMissile.FireAtPosition(this.Position, this.Depth, _playerShip, attackPosition);
			}
		}
		
		public bool AddLockonPoints(float lockonAmount, float missileDamage) {
			// The cap is the number of missiles needed to kill the ship; e.g. HP 5 and damage 2
			// gives ceil(2.5) = 3.
			float maxPossibleLockon = (float)Math.Ceiling(CurrentHp / missileDamage);
			int previousLockonCount = LockonCount;
			_currentLockonPoints = MathHelper.Clamp(_currentLockonPoints + lockonAmount, 0, maxPossibleLockon);
			// True when the points pass the number of lock-ons already attached; e.g. 1 lock-on
			// and 1.2 points gives true, and the caller then adds a lock-on.
			return _currentLockonPoints > previousLockonCount;
		}
		
		public void ClearFractionalLockon() {
			// Drops partial progress and keeps whole lock-ons; e.g. 2.7 becomes 2.
			_currentLockonPoints = (float)Math.Floor(_currentLockonPoints);
		}
		
		public void OnGotLockon(PlayerLockOnActor playerLockon) {
			_incomingLockons.Add(playerLockon);
		}
		
		public void TakeDamage(float damage, PlayerLockOnActor playerLockon) {
			TakeDamage(damage);
			// The lock-on that delivered the damage is taken off the incoming list.
			_incomingLockons.Remove(playerLockon);
		}
		
		public override void TakeDamage(float damage) {
			base.TakeDamage(damage);
			// Any damage resets the lock-on points to zero, so targeting starts over.
			_currentLockonPoints = 0;
		}

		protected override bool CanTakeDamage() {
			// Damage only lands while ACTIVE or ACTIVE_FIRING; spawning and dying ships can't be
			// hurt.
			return CurrentState == ACTIVE || CurrentState == ACTIVE_FIRING;
		}
		
		public bool IsTargetable() {
			return CurrentState == ACTIVE || CurrentState == ACTIVE_FIRING;
		}
	}
}
