/*
 * Runs a timed mine. Once added to the actor list it registers its sprite and enters ACTIVE, which
 * for just over one second collides with the hero whenever the hero is within the cached collision
 * distance. FLASHING then speeds up the flashing node's playback for another second, and at the
 * end hits the hero if within 75 units. Entering INACTIVE, from that timeout or from
 * OnPlayerTouch, spawns a randomly rotated pooled explosion and returns the mine to its own pool.
 * HeroRobot must be set before updates run, since every update measures the distance to it.
 */
using System;
using System.Linq;
using PrivaLix;
using PrivaLix.Asset;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;
using PrivaLix.Actor;
using PrivaLix.Misc;
using RobotLegionLib.Sound;

namespace RobotLegionLib.InGame
{
    public class MineActor : BattlefieldSpriteActor, IPoolItem
    {
        private static ActorState ACTIVE = new ActorState("ACTIVE");
        private static ActorState FLASHING = new ActorState("FLASHING");
        private static ActorState INACTIVE = new ActorState("INACTIVE");

        private const float ACTIVE_SECONDS = 1.0f;
        private const float FLASHING_SECONDS = 1.0f;

        private Pool<MineActor> _owningPool;
        private AssetPackage _assetPackage;
        private PlayerRobotActor _heroRobot;
        private float _lifetimeSeconds;
        private SetPropertyFromTextureSequenceNode _flashingNode;
        private Pool<ExplosionActor> _explosionPool;
        private float _collisionDistance;

        public MineActor(Pool<MineActor> owningPool, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool)
            : base("Mine" + owningPool.Items.Count)
        {
            _assetPackage = assetPackage;
            _owningPool = owningPool;
            _explosionPool = explosionPool;

            UpdateEnabled = true;
            CacheActorState(ACTIVE);
            CacheActorState(FLASHING);
            CacheActorState(INACTIVE);
        }

        public PlayerRobotActor HeroRobot { get { return _heroRobot; } set { _heroRobot = value; } }
        public int Damage { get { return 14; } }

        #region IPoolItem interface
        public void OnCreateByPool()
        {
            SpriteRenderingData spriteData = SpriteRenderingData.Create(SpatialItemType.Dynamic,
                BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("Mine01"),
                Vector2.Zero, 1.0f,
                0.875f);
            SetSpriteData(spriteData);

            BehaviorNode mineBehavior = _assetPackage.GetAssetCopy<BehaviorNode>("MineBehavior");
            mineBehavior.InstantiateSequencesFromAssetLinks(this, RobotGlobals.InGameMain.SequenceUpdater, _assetPackage);
            SetBehavior(mineBehavior);
            // The flashing node is fetched once from the installed behavior so Update_FLASHING can
            // drive its playback speed.
            _flashingNode = (SetPropertyFromTextureSequenceNode)Behavior.GetFirstNodeByName("FlashingNode");
            // Computed once per pooled instance from the sprite with a 0.4 factor, and reused by
            // every CheckForHeroCollision call.
            _collisionDistance = CalculateCollisionDistance(spriteData, 0.4f);
        }

        public void OnReleaseByPool()
        {
            Behavior.UnregisterNodesFromUpdater(RobotGlobals.InGameMain.SequenceUpdater);
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
        }
        #endregion

        public override void OnAddToActorList()
        {
            BriririoEngineComponent.Instance.SpriteIndex.AddItem(SpriteData);
            // Each reuse from the pool restarts the cycle in ACTIVE, whose entry resets the color
            // and the timer.
            RequestStateChange(ACTIVE);
            base.OnAddToActorList();
        }

        public override void OnRemoveFromActorList()
        {
            base.OnRemoveFromActorList();
            BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(SpriteData);
        }

        /// <summary>
        /// Skips the countdown and goes straight to INACTIVE, which spawns the explosion.
        /// </summary>
        public void OnPlayerTouch()
        {
            RequestStateChange(INACTIVE);
        }

        #region state behaviors
        protected void EnterState_ACTIVE()
        {
            SpriteData.SpriteColor = Color.White;
            // _lifetimeSeconds is shared by both timed states, so entering each one resets it to
            // zero.
            _lifetimeSeconds = 0.0f;
        }

        protected void Update_ACTIVE(float deltaSeconds)
        {
            CheckForHeroCollision();
            _lifetimeSeconds += deltaSeconds;
            if (_lifetimeSeconds > ACTIVE_SECONDS)
                RequestStateChange(FLASHING);
        }

        protected void EnterState_FLASHING()
        {
            _lifetimeSeconds = 0.0f;
        }

        protected void Update_FLASHING(float deltaSeconds)
        {
            CheckForHeroCollision();
            _lifetimeSeconds += deltaSeconds;

            // Playback speed rises linearly from 0.2 on entry to 1.0 after FLASHING_SECONDS, e.g.
            // 0.6 at 0.5 seconds, so the flashing quickens before the blast.
            _flashingNode.KeyframeSequence.SetPlaybackSpeed(0.2f + 0.8f * (_lifetimeSeconds / FLASHING_SECONDS));
            if (_lifetimeSeconds > FLASHING_SECONDS)
            {
                // The blast radius of 75 is a fixed value, separate from the collision distance
                // used while the mine is armed.
                if (DistanceToTarget(_heroRobot) < 75)
                    _heroRobot.OnCollision(this, Vector2.UnitY);
                RequestStateChange(INACTIVE);
            }
        }

        private void CheckForHeroCollision()
        {
            // Called every frame in ACTIVE and FLASHING, so a hero standing inside the radius
            // collides on each of those frames.
            if (DistanceToTarget(_heroRobot) < _collisionDistance)
                _heroRobot.OnCollision(this, Vector2.UnitY);
        }

        protected void EnterState_INACTIVE()
        {
            ExplosionActor explosion = _explosionPool.GetFreeItem();
            explosion.Position = Position;
            explosion.SpriteData.Rotation = (float)RobotGlobals.RNG.NextDouble() * MathUtil.TWO_PI;
            RobotGlobals.InGameMain.ActorList.AddActor(explosion);

            // The mine leaves the actor list before being flagged free, so the pool can hand it
            // out again.
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
            _owningPool.FlagFreeItem(this);
        }
        #endregion
    }
}
