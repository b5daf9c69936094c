/*
 * Enemy robot layered on RobotActor. It ties each instance to the pool that built it, to a spawner
 * and to the hero, and takes its per-type tuning from an EnemyParameter asset loaded in
 * OnCreateByPool. In IDLE and WALKING, UpdateFromBehavior aims at the hero every frame, latches
 * firing, and steers either straight at the hero or along a heading that is re-picked at random
 * intervals. Removal from the actor list flags the instance free in its pool. Entering DEAD
 * reports to the spawner and, unless _leaveCash was cleared, scatters pooled cash whose value is
 * added to the session stats.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Collision;
using PrivaLix.Misc;
using PrivaLix.Input;
using PrivaLix.Asset;

using RobotLegionLib.Sound;

namespace RobotLegionLib.InGame
{
	public class EnemyRobotActor : RobotActor
	{
        protected PlayerRobotActor _heroRobot;

		/// <summary>
		/// Pool that created this enemy. The instance is flagged free here whenever it leaves the
		/// actor list.
		/// </summary>
		private Pool<EnemyRobotActor> _owningPool;
        protected EnemySpawner _owningSpawner;

		private Pool<CashActor> _cashPool;
		
		protected EnemyParameter _enemyParameter;

        /// <summary>
        /// Pool item count at construction time. It gives each enemy a distinct suffix for its name
        /// and a small depth offset for its body sprite.
        /// </summary>
        private int _enemyInstanceIndex;

		/// <summary>
		/// The name and the instance index both come from owningPool.Items.Count, read before this
		/// item joins the pool. The enemy type's name doubles as the asset name base.
		/// </summary>
		public EnemyRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, 
		                        EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator) 
			: base("EnemyRobot" + owningPool.Items.Count, enemyType.ToString(), assetPackage, explosionPool, sparkGenerator, fizzleGenerator)
		{
            _heroRobot = heroRobot;
			_owningPool = owningPool;

            _enemyInstanceIndex = owningPool.Items.Count;

            _owningSpawner = owningSpawner;

			_cashPool = cashPool;
		}

		public static int EnemyTypeCount
		{
			// Number of values in the EnemyType enum.
			get {return EnumUtil.GetValues(typeof(EnemyType)).Length;}
		}
		
		public int TouchDamage {get {return _enemyParameter.TouchDamage;}}
		
		public override void OnCreateByPool()
		{
			base.OnCreateByPool();

			// Follows the RobotActor naming scheme of asset base name plus a suffix. The parameter
			// asset must exist for every enemy type, since TouchDamage, firing and behaviour all
			// read it.
			string enemyParameterAssetName = _assetNameBase + "EnemyParameter";
			_enemyParameter = _assetPackage.GetAsset<EnemyParameter>(enemyParameterAssetName);
		}

		public override void OnAddToActorList()
		{
			// The base call resets HP, invulnerability and the state to IDLE before the cash flag
			// is re-armed.
			base.OnAddToActorList();

			_leaveCash = true; // set to true; if robot is removed from actorlist, just before death, to false to prevent leaving cash;
		}

		public override void OnRemoveFromActorList()
		{
			base.OnRemoveFromActorList();
			
			// Runs after the base teardown, so the body and sprite are already detached when the
			// item is offered back to the pool.
			_owningPool.FlagFreeItem(this);
		}

		protected virtual void EnterState_IDLE()
		{
		}

		protected virtual void Update_IDLE(float deltaSeconds)
		{
			UpdateFromBehavior(deltaSeconds);
		}

		protected virtual void EnterState_WALKING()
		{
		}

		/// <summary>
		/// Moves first with the current direction, then lets the behaviour pick the direction for
		/// the next frame.
		/// </summary>
		protected override void Update_WALKING(float deltaSeconds)
		{
			base.Update_WALKING(deltaSeconds);
			UpdateFromBehavior(deltaSeconds);
			
		}

		protected override void EnterState_DEAD()
		{
			// The base call removes this actor from the actor list, which in turn flags it free in
			// its pool. Position and parameters are still read afterwards to place the cash.
			base.EnterState_DEAD();
            _owningSpawner.OnEnemyDeath(this);
			
			if (_leaveCash == true)
			{
				SpawnCash(CashType.Small, _enemyParameter.SmallCashCount);
				SpawnCash(CashType.Medium, _enemyParameter.MediumCashCount);
				SpawnCash(CashType.Large, _enemyParameter.LargeCashCount);
				SpawnCash(CashType.Boss, _enemyParameter.BossCashCount);
			}
		}

		/// <summary>
		/// Spawns cashCount pooled cash actors. A count of zero spawns none.
		/// </summary>
		private void SpawnCash(CashType cashType, int cashCount)
		{
			for (int i=0;i<cashCount;++i)
			{
				CashActor cash = _cashPool.GetFreeItem();
				// Each axis is offset by (NextDouble()-0.5)*BoundingRadius*1.5, so with a radius
				// of 40 the cash lands within 30 units of the enemy on each axis.
				cash.Position = this.Position + new Vector2((float)(RobotGlobals.RNG.NextDouble()-0.5)*BoundingRadius*1.5f, (float)(RobotGlobals.RNG.NextDouble()-0.5)*BoundingRadius*1.5f);
				cash.CashType = cashType;
				cash.HeroRobot = _heroRobot;

				RobotGlobals.InGameMain.ActorList.AddActor(cash);

				// The total value of all dropped cash is tracked in the session stats, whether or
				// not it is later collected.
				RobotGlobals.InGameMain.SessionStats.SpawnedCash += cash.CashValue;
			}
		}

		protected void UpdateFromBehavior(float deltaSeconds)
		{
            // Zero vector when standing on the hero. Normalizing is skipped then, so the aim stays
            // zero, and SpawnBullet later falls back to UnitX.
            Vector2 vectorToHero = _heroRobot.Position - this.Position;
            float distanceToHero = vectorToHero.Length();
            if (vectorToHero != Vector2.Zero)
                vectorToHero.Normalize();

			this.SetAimingDirection(vectorToHero);
			// Firing is latched: once set it stays true until FinishFire clears it, even if
			// ShouldFire turns false.
			_isFiring = _isFiring || this.ShouldFire();

			float angleToHeroRadian = MathUtil.Vector2ToRadians(vectorToHero);
            // Override case: when outside the level by the -80 margin, or when reaction is enabled
            // and the hero is within the reaction distance, the enemy heads straight for the hero.
            // The random re-pick timer does not advance then.
            if ((RobotGlobals.InGameMain.Battlefield.OutOfLevel(this, -80) || (_enemyParameter.BehaviourHeroReactionEnabled && distanceToHero <= _enemyParameter.BehaviourHeroReactionDistance)))
			{ // Stop that.
				SetMovementDirection(MathUtil.RotateVector2(Vector2.UnitX, angleToHeroRadian));
				return;
			}

			BehaviourUpdateTimer += deltaSeconds;
			// BehaviourUpdateInterval starts at 0 as a field default, so the first behaviour
			// update picks a heading at once.
			if (BehaviourUpdateTimer >= BehaviourUpdateInterval)
			{
				// Subtracting the interval instead of resetting keeps the overshoot, so frame-time
				// jitter does not stretch the schedule.
				BehaviourUpdateTimer = BehaviourUpdateTimer - BehaviourUpdateInterval;

				// Next interval is Min plus a random fraction of Max-Min; e.g. Min 1 and Max 3
				// give a value between 1 and 3.
				BehaviourUpdateInterval = (float)RobotGlobals.RNG.NextDouble() * (_enemyParameter.BehaviourUpdateIntervalMax - _enemyParameter.BehaviourUpdateIntervalMin) + _enemyParameter.BehaviourUpdateIntervalMin;

				// The chance is compared against Next(100), so it works as a percentage. A chance
				// of 30 heads for the hero when the roll is below 30.
				if (RobotGlobals.RNG.Next(100) < _enemyParameter.BehaviourHeroReactionChance)
				{
					targetAngleRadians = angleToHeroRadian;
				}
				else
				{
					int angleSign = RobotGlobals.RNG.Next(2) == 0 ? -1 : 1;
					// The deviation is a whole number of degrees from Next(min, max), converted to
					// radians and then given a random sign.
					float angleDeviation = MathHelper.ToRadians(RobotGlobals.RNG.Next(_enemyParameter.BehaviourAngleDeviationMin, _enemyParameter.BehaviourAngleDeviationMax));

					// With BehaviourRandom the deviation is added to the previous heading, giving
					// a random walk. Otherwise it is added to the direct angle to the hero. For
					// example, a hero at 90° with a deviation of -20° gives a heading of 70°.
					targetAngleRadians = (_enemyParameter.BehaviourRandom ? targetAngleRadians : angleToHeroRadian) + angleSign * angleDeviation;
				} 
			}

			// Between re-picks the stored heading is reused unchanged, so the enemy keeps a fixed
			// world direction even while the hero moves.
			Vector2 movementDirection = MathUtil.RotateVector2(Vector2.UnitX, targetAngleRadians);
			SetMovementDirection(movementDirection);
		}

		public virtual void FireCenter()
		{
			// Muzzle offset of 20 units along the body's rotation. The bullet direction itself
			// comes from the current aim in SpawnBullet.
			SpawnBullet(MathUtil.RotateVector2(new Vector2(20.0f, 0.0f), this.SpriteData.Rotation));
		}

		public void FinishFire()
		{
			_isFiring = false;
		}

		protected virtual bool ShouldFire()
		{
			Vector2 distanceToHero = _heroRobot.Position - this.Position;

            // All of these must hold: inside the level by the -80 margin, reload fully finished
            // (RobotActor clamps the timer to exactly 0), and the hero closer than AttackDistance.
            return !RobotGlobals.InGameMain.Battlefield.OutOfLevel(this, -80) && _reloadTimer==0.0f && distanceToHero.Length()<this.AttackDistance();
		}

		protected virtual float AttackDistance()
		{
			return 450.0f;
		}
		
		public virtual void OnPlayerTouch()
		{
		}

		protected override float GetBodySpriteDepth()
		{
			// Each pooled instance gets its own depth so that overlapping enemies draw in a stable
			// order. For example, index 3 gives 0.6003.
			return 0.6f + 0.0001f*_enemyInstanceIndex;
		}

		private float targetAngleRadians;
		private float BehaviourUpdateTimer;
		private float BehaviourUpdateInterval;
		/// <summary>
		/// Re-armed to true in OnAddToActorList and read in EnterState_DEAD to decide whether cash
		/// drops.
		/// </summary>
		protected bool _leaveCash;
    }
}
