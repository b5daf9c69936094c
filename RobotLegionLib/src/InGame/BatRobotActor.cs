/*
 * Enemy that cycles through WALKING, PREPARING and FLYING. It walks in with the base enemy
 * behaviour until it is inside the level, then stops and keeps aiming at the hero for a random 1
 * to 2 seconds. It then charges along that last aim with higher speed, turn speed and touch damage
 * until it has left the level, and goes back to WALKING, which restores its base stats. The base
 * stats are copied once per pool creation because every state writes into the same shared
 * parameter objects. Virtual hooks let subclasses change the timing, speeds, damage and the tests
 * for entering and leaving the charge.
 */
using System;
using Microsoft.Xna.Framework;
using PrivaLix.Actor;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Asset;

namespace RobotLegionLib.InGame
{
    /// <summary>
    /// Extends the Enemy Robot class to implement a bat robot enemy, one that
    /// stops briefly and then charges at the player, then continues in a direction 
    /// straight until it leaves the level and repeats.
    /// </summary>
    public class BatRobotActor : EnemyRobotActor
    {
        /// <summary>
        /// Walking speed read from _robotParameter at pool creation, so WALKING can put it back
        /// after PREPARING and FLYING overwrite the shared value.
        /// </summary>
        private float _baseMovementSpeed;

        private float _baseTurnSpeed;

        private int _baseTouchDamage;


        /// <summary>
        /// Seconds left in PREPARING, counting down from the value GetPreparingTime gives on entry.
        /// </summary>
        private float _preparingTimer;

        public BatRobotActor(PlayerRobotActor heroRobot,
            Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage,
            Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator) :
            base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
        {
            // Registers the states this class adds so RequestStateChange can switch to them.
            CacheActorState(PREPARING);
            CacheActorState(FLYING);
        }

        public override void OnCreateByPool()
        {
            base.OnCreateByPool();

            // Taken after base.OnCreateByPool so the snapshot holds the values the base setup left
            // in the parameter objects.
            _baseMovementSpeed = _robotParameter.MovementSpeed;
            _baseTurnSpeed = _robotParameter.TurnSpeed;
            _baseTouchDamage = _enemyParameter.TouchDamage;
        }

        #region WALKING state

        /// <summary>
        /// Does not call the base version; it only restores the snapshot values that PREPARING and
        /// FLYING overwrote.
        /// </summary>
        protected override void EnterState_WALKING()
        {
            _robotParameter.MovementSpeed = _baseMovementSpeed;
            _robotParameter.TurnSpeed = _baseTurnSpeed;
            _enemyParameter.TouchDamage = _baseTouchDamage;
        }

        protected override void Update_WALKING(float deltaSeconds)
        {
            base.Update_WALKING(deltaSeconds);

            // Checked on every walking update, after the normal walking movement has run.
            if(ShouldStartPreparing())
            {
                RequestStateChange(PREPARING);
            }
        }

        protected virtual bool ShouldStartPreparing()
        {
            // The -60 margin here and the +60 margin in ShouldFinishFlying give different
            // thresholds for starting a charge and ending one.
            return !RobotGlobals.InGameMain.Battlefield.OutOfLevel(this, -60f);
        }

        #endregion

        #region PREPARING state

        protected virtual void EnterState_PREPARING()
        {
            // Zero speed holds the robot in place while Update_PREPARING keeps steering its target
            // direction; turn speed keeps its base value.
            _robotParameter.MovementSpeed = 0f;
            _preparingTimer = GetPreparingTime();
        }

        protected virtual float GetPreparingTime()
        {
            // NextDouble is in [0, 1), so the wait is in [1, 2) seconds, for example 0.4 gives 1.4
            // seconds.
            return (float)RobotGlobals.RNG.NextDouble() + 1f;
        }

        protected void Update_PREPARING(float deltaSeconds)
        {
            Vector2 toHero = _heroRobot.Position - Position;
            // Normalizing a zero-length vector divides by zero, so when the robot sits exactly on
            // the hero the direction stays zero.
            if (toHero != Vector2.Zero)
            {
                toHero.Normalize();
            }
            // Refreshed every frame, so the direction held when FLYING starts is the last aim
            // taken here, and FLYING never changes it.
            _targetMovementDirection = toHero;
            
            UpdateMovement(deltaSeconds);
            
            // With a 1.4 second wait at 60 updates per second, the switch happens after about 84
            // updates.
            _preparingTimer -= deltaSeconds;
            if (_preparingTimer <= 0f)
            {
                RequestStateChange(FLYING);
            }
        }

        #endregion

        #region FLYING state

        protected void EnterState_FLYING()
        {
            // Overwrites the shared parameters. EnterState_WALKING restores them once the charge
            // ends.
            _robotParameter.MovementSpeed = GetFlyingMovementSpeed();
            _robotParameter.TurnSpeed = GetFlyingTurnSpeed();
            _enemyParameter.TouchDamage = GetFlyingTouchDamage();
        }

        /// <summary>
        /// Virtual so subclasses can change the charge speed; RammerRobotActor returns 340.
        /// </summary>
        protected virtual float GetFlyingMovementSpeed()
        {
            return 270f;
        }

        protected virtual float GetFlyingTurnSpeed()
        {
            return 15f;
        }

        protected virtual int GetFlyingTouchDamage()
        {
            return 15;
        }

        protected void Update_FLYING(float deltaSeconds)
        {
            // _targetMovementDirection is not updated here, so the robot keeps the heading it
            // locked in during PREPARING.
            UpdateMovement(deltaSeconds);

            if(ShouldFinishFlying())
            {
                RequestStateChange(WALKING);
            }
        }

        protected virtual bool ShouldFinishFlying()
        {
            // The positive margin means the robot must be well past the level edge before it turns
            // back to walking.
            return RobotGlobals.InGameMain.Battlefield.OutOfLevel(this, 60f);
        }

        #endregion

        #region State Definitions
        /// <summary>
        /// Static and shared by every instance; each instance registers them in its constructor.
        /// </summary>
        private static ActorState PREPARING = new ActorState("PREPARING");
        private static ActorState FLYING = new ActorState("FLYING");
        #endregion
    }
}
