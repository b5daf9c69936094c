/*
 * Enemy robot that switches a damage-blocking shield on and off at random intervals. The shield
 * sprite is built once when the pool creates the actor. Each time the robot is added to the actor
 * list, the shield is reset to off with a random first delay. During idle and walking updates a
 * counter runs toward the current interval and toggles the shield when it is reached. While the
 * shield is on, TakeDamage plays a forcefield cue instead of passing the damage to the base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix.Misc;
using PrivaLix.Asset;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using RobotLegionLib.Sound;
using PrivaLix.Actor;
using PrivaLix;

namespace RobotLegionLib.InGame
{
    class ShielderRobotActor : EnemyRobotActor
    {
        #region Members

        // The amount of time that the robot can remain shielded before its shield fails
        private float _shieldTime;

        // Internal counter for the shield timing
        private float _shieldCounter;

        // Whether or not the robot is shielded
        private bool _shielded;

        // The sprite data for the shield
        private SpriteMount _shieldMount;
        private SpriteRenderingData _shieldSprite;

        #endregion // Members

        #region Constructor

        public ShielderRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator)
            : base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
        {
        }
        
        #endregion // Constructor

        #region ActorBase Implementation

        public override void OnCreateByPool()
        {
            base.OnCreateByPool();

            // Created once per pooled instance and mounted on the robot's sprite data, so reusing
            // the actor only changes the shield's visibility.
            _shieldSprite = SpriteRenderingData.Create(SpatialItemType.Dynamic, 
                                                       BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("Shield"), 
                                                       Vector2.Zero,
                                                       1.0f,
                                                       0.55f);
            _shieldMount = SpriteData.Mount(_shieldSprite);
            _shieldMount.Position = new Vector2(4, 0);
        }

        public override void OnAddToActorList()
        {
            base.OnAddToActorList();

            _shielded = false;
            _shieldMount.Visibility = _shielded;
            _shieldCounter = 0.0f;
            // The first unshielded period lasts from 1 to just under 2 seconds.
            _shieldTime = (float)RobotGlobals.RNG.NextDouble() + 1.0f;
        }

        protected override void Update_IDLE(float deltaSeconds)
        {
            base.Update_IDLE(deltaSeconds);
            UpdateShield(deltaSeconds);
        }

        protected override void Update_WALKING(float deltaSeconds)
        {
            base.Update_WALKING(deltaSeconds);
            UpdateShield(deltaSeconds);
        }

        private void UpdateShield(float deltaSeconds)
        {
            _shieldCounter += deltaSeconds;
            if (_shieldCounter >= _shieldTime)
            {
                _shielded = !_shielded;
                _shieldMount.Visibility = _shielded;
                // Subtracting the interval keeps the overshoot. With a 1.5 s interval and the
                // counter at 1.6, the shield toggles and 0.1 s carries into the next interval. At
                // most one toggle happens per frame.
                _shieldCounter -= _shieldTime;
                // Shielded periods last 1.25 to 2.0 s and unshielded periods 2.0 to 3.5 s, with
                // the upper bounds exclusive.
                _shieldTime = _shielded ? ((float)RobotGlobals.RNG.NextDouble() * 0.75f + 1.25f) : ((float)RobotGlobals.RNG.NextDouble() * 1.5f + 2.0f);
            }
        }

        public override void TakeDamage(int damageAmount, Vector2 collisionPosition, Vector2 collisionNormal)
        {
            if (_shielded)
            {
                // Damage is nullified
                SoundSystem.Play(SoundDefs.forcefield);
            }
            else
            {
                base.TakeDamage(damageAmount, collisionPosition, collisionNormal);
            }
        }

        #endregion // ActorBase Implementation
    }
}
