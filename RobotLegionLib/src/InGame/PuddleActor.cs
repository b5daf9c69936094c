/*
 * Pooled ground puddle. When it is added to the actor list, it gets a random rotation and enters
 * ACTIVE. It stays for ActiveSeconds, then fades over 1 second, and on every update in both states
 * it calls the hero's PuddleCollision while the hero is within the collision distance, so the hero
 * is notified on each frame of overlap. INACTIVE removes it from the actor list and flags it free
 * in the pool. The collision distance is worked out once, from the sprite, when the pool creates
 * the instance. HeroRobot must be set before it updates.
 */
using System;
using Microsoft.Xna.Framework;
using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix;

namespace RobotLegionLib.InGame
{
    /// <summary>
    /// Puddle Actor class, represents puddles dropped by dead enemies.
    /// </summary>
    public class PuddleActor : BattlefieldSpriteActor, IPoolItem
    {
        private const float FADING_SECONDS = 1f;

        private Pool<PuddleActor> _owningPool;
        private PlayerRobotActor _heroRobot;

        /// <summary>
        /// Defaults to 10 seconds and can be changed through ActiveSeconds; nothing here resets it
        /// when the instance is reused.
        /// </summary>
        private float _activeSeconds = 10f;
        private float _lifetimeSeconds;

        /// <summary>
        /// Worked out once in OnCreateByPool and then used on every collision check.
        /// </summary>
        private float _collisionDistance;
        private int _puddleInstanceIndex;

        #region Constructor
        /// <summary>
        /// Constructor for the PuddleActor class. Instances are kept track
        /// of in an actor pool, and cannot be created other that via this constructor.
        /// </summary>
        public PuddleActor(Pool<PuddleActor> owningPool, AssetPackage assetPackage)
            : base("Puddle" + owningPool.Items.Count)
        {
            // Read before the pool can list this instance, so it works as a distinct index for the
            // name and depth.
            _puddleInstanceIndex = owningPool.Items.Count;
            _owningPool = owningPool;
            UpdateEnabled = true;

            CacheActorState(ACTIVE);
            CacheActorState(FADING);
            CacheActorState(INACTIVE);
        }

        public PlayerRobotActor HeroRobot
        {
            get { return _heroRobot; }
            set { _heroRobot = value; }
        }

        public float ActiveSeconds
        {
            get { return _activeSeconds; }
            set { _activeSeconds = value; }
        }
        #endregion

        #region IPoolItem Implementation

        public void OnCreateByPool()
        {
            // Depth 0.9 plus a per-instance offset keeps puddles at distinct depths, for example
            // instance 12 gets 0.9012.
            SpriteRenderingData newSprite = SpriteRenderingData.Create(SpatialItemType.Dynamic,
                BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("Puddle"),
                Vector2.Zero, 1f, 0.9f + 0.0001f * _puddleInstanceIndex);
            SetSpriteData(newSprite);

            // Depends on the sprite just created, so it must come after SetSpriteData.
            _collisionDistance = CalculateCollisionDistance(newSprite, 0.4f);
        }

        public void OnReleaseByPool()
        {
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
        }

        #endregion

        public override void OnAddToActorList()
        {
            BriririoEngineComponent.Instance.SpriteIndex.AddItem(SpriteData);
            // A fresh rotation in [0, 2π) on every add, so reused puddles do not look the same.
            SpriteData.Rotation = (float)RobotGlobals.RNG.NextDouble() * MathHelper.TwoPi;
            RequestStateChange(ACTIVE);
            base.OnAddToActorList();
        }

        public override void OnRemoveFromActorList()
        {
            base.OnRemoveFromActorList();
            BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(SpriteData);
        }

        #region ACTIVE state

        protected void EnterState_ACTIVE()
        {
            SpriteData.SpriteColor = Color.White;

            _lifetimeSeconds = 0f;
        }

        protected void Update_ACTIVE(float deltaSeconds)
        {
            // The check runs before the timer advances, and it also runs while fading, so a fading
            // puddle still reaches the hero until INACTIVE.
            CheckForHeroCollision();

            _lifetimeSeconds += deltaSeconds;

            if (_lifetimeSeconds > _activeSeconds)
            {
                RequestStateChange(FADING);
            }
        }
        #endregion
        #region FADING state

        protected void EnterState_FADING()
        {
            _lifetimeSeconds = 0f;
        }

        protected void Update_FADING(float deltaSeconds)
        {
            CheckForHeroCollision();

            _lifetimeSeconds += deltaSeconds;

            // Linear fade from 1 to 0 over the fade time: 0.5 seconds in gives 0.5 on every
            // channel.
            float fadePercent = 1f - (_lifetimeSeconds / FADING_SECONDS);
            SpriteData.SpriteColor = new Color(fadePercent, fadePercent, fadePercent, fadePercent);

            if (_lifetimeSeconds > FADING_SECONDS)
            {
                RequestStateChange(INACTIVE);
            }
        }
        #endregion
        #region INACTIVE state

        protected void EnterState_INACTIVE()
        {
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
            _owningPool.FlagFreeItem(this);
        }

        #endregion

        private void CheckForHeroCollision()
        {
            float actualDistance = DistanceToTarget(_heroRobot);
            // Strict comparison: a hero exactly at the collision distance is not reported.
            if (actualDistance < _collisionDistance)
            {
                _heroRobot.PuddleCollision(this);
            }
        }

        #region State Definitions
        /// <summary>
        /// Static and shared by every instance; each instance registers them in its constructor.
        /// </summary>
        private static ActorState ACTIVE = new ActorState("ACTIVE");
        private static ActorState FADING = new ActorState("FADING");
        private static ActorState INACTIVE = new ActorState("INACTIVE");
        #endregion
    }
}
