/*
 * Pooled cash pickup. When it is added to the actor list, its texture is chosen from its CashType
 * and it enters ACTIVE. For 7 seconds it moves toward the hero while inside the hero's magnet
 * distance, speeding up each update, and it reports itself through the hero's CashCollision once
 * it is within 32 units. It then fades over 1 second and goes INACTIVE, which removes it from the
 * actor list and flags it free in its pool. PickedUpBy does the same teardown straight away.
 * HeroRobot must be set before it updates, and setting CashType recomputes CashValue.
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
    /// Cash Actor class, represents cash picked up in game.
    /// </summary>
    public class CashActor : BattlefieldSpriteActor, IPoolItem
    {
        /// <summary>
        /// Seconds spent in ACTIVE before fading starts.
        /// </summary>
        private const float ACTIVE_SECONDS = 7f;
        private const float FADING_SECONDS = 1f;
        /// <summary>
        /// Speed used when the magnet pull starts, and again whenever the cash drops out of magnet
        /// range.
        /// </summary>
        private const float INITIAL_MAGNET_SPEED = 50f;
        private const float MAX_MAGNET_SPEED = 1000f;
        /// <summary>
        /// Applied once per update, not per second, so the rate of speed-up depends on frame rate:
        /// 50 × 1.07^n first exceeds 1000 after 45 updates and is then clamped.
        /// </summary>
        private const float MAGNET_SPEED_MULTIPLIER = 1.07f;
        private const float HERO_PICKUP_DISTANCE = 32f;

        private CashType _cashType;
        private int _cashValue;

        private Pool<CashActor> _owningPool;
        private PlayerRobotActor _heroRobot;

        private float _lifetimeSeconds;
        private float _toHeroSpeed;

        /// <summary>
        /// Count of pool items when this instance was built; it gives each instance a distinct name
        /// suffix and depth offset.
        /// </summary>
        private int _cashInstanceIndex;

        #region Constructor
        /// <summary>
        /// Constructor for the CashActor class. Instances are kept track
        /// of in an actor pool, and cannot be created other that via this constructor.
        /// </summary>
        public CashActor(Pool<CashActor> owningPool, AssetPackage assetPackage)
            : base("Cash" + owningPool.Items.Count)
        {
            // The instance cannot be in the pool's list while its constructor runs, so this count
            // equals its own index.
            _cashInstanceIndex = owningPool.Items.Count;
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

        public CashType CashType
        {
            get { return _cashType; }
            set
            {
                _cashType = value;
                // The value follows the type on every set; a type outside the switch leaves the
                // previous value in place.
                UpdateCashValue();
            }
        }

        public int CashValue { get { return _cashValue; } }
        #endregion

        #region IPoolItem Implementation

        public void OnCreateByPool()
        {
            // Depth 0.75 plus a small per-instance offset gives overlapping cash sprites distinct
            // depths, for example instance 3 gets 0.7503. The CashSmall texture is replaced in
            // OnAddToActorList.
            SpriteRenderingData newSprite = SpriteRenderingData.Create(SpatialItemType.Dynamic,
                BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("CashSmall"),
                Vector2.Zero, 1f, 0.75f + 0.0001f * _cashInstanceIndex);
            SetSpriteData(newSprite);
        }

        public void OnReleaseByPool()
        {
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
        }

        #endregion

        public override void OnAddToActorList()
        {
            // The texture is chosen again on every add because a pooled instance may be reused
            // with a different type; Boss reuses the large texture.
            switch (_cashType)
            {
                case CashType.Small:
                    SpriteData.SetTextureRegion(BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("CashSmall"));
                    break;
                case CashType.Medium:
                    SpriteData.SetTextureRegion(BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("CashMedium"));
                    break;
                case CashType.Large:
                    SpriteData.SetTextureRegion(BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("CashLarge"));
                    break;
                case CashType.Boss:
                    SpriteData.SetTextureRegion(BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("CashLarge"));
                    break;
            }

            // Registered here and removed in OnRemoveFromActorList, so the sprite is only in the
            // index while the actor is listed.
            BriririoEngineComponent.Instance.SpriteIndex.AddItem(SpriteData);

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

            // Reset so a reused instance gets the full active time and starts at the slow magnet
            // speed.
            _lifetimeSeconds = 0f;
            _toHeroSpeed = INITIAL_MAGNET_SPEED;
        }

        protected void Update_ACTIVE(float deltaSeconds)
        {
            _lifetimeSeconds += deltaSeconds;

            SeekToHero(deltaSeconds);

            if (_lifetimeSeconds > ACTIVE_SECONDS)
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
            _lifetimeSeconds += deltaSeconds;
            
            SeekToHero(deltaSeconds);

            // Linear fade: 0.25 seconds in gives 0.75. All four channels are scaled together, so
            // the colour darkens as it turns transparent.
            float fadePercent = 1f - (_lifetimeSeconds / FADING_SECONDS);
            SpriteData.SpriteColor = new Color(fadePercent, fadePercent, fadePercent, fadePercent);

            if (_lifetimeSeconds > FADING_SECONDS)
            {
                RequestStateChange(INACTIVE);
            }
        }
        #endregion

        private void SeekToHero(float deltaSeconds)
        {
            // Once the hero is dead there is no pickup and no movement; the speed is left
            // unchanged.
            if (_heroRobot.CurrentHp <= 0) return;

            Vector2 toHero = _heroRobot.Position - Position;
            float toHeroLength = toHero.Length();

            // The pickup test comes first, so within 32 units the cash is collected instead of
            // being moved.
            if (toHeroLength < HERO_PICKUP_DISTANCE)
            {
                _heroRobot.CashCollision(this);
            }
            else if(toHeroLength < _heroRobot.CashMagnetDistance)
            {
                // Guards against normalizing a zero vector when the positions coincide.
                if (toHero != Vector2.Zero)
                {
                    toHero.Normalize();
                }
                Position += toHero * _toHeroSpeed * deltaSeconds;
                _toHeroSpeed *= MAGNET_SPEED_MULTIPLIER;
                if (_toHeroSpeed > MAX_MAGNET_SPEED)
                {
                    _toHeroSpeed = MAX_MAGNET_SPEED;
                }
            }
            else
            {
                // Leaving magnet range drops the speed back, so a later pull starts slow again.
                _toHeroSpeed = INITIAL_MAGNET_SPEED;
            }
        }

        #region INACTIVE state

        protected void EnterState_INACTIVE()
        {
            // Removing the actor and freeing the pool slot lets the instance be handed out again.
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
            _owningPool.FlagFreeItem(this);
        }

        #endregion

        /// <summary>
        /// Skips the fade and frees the pool slot straight away when the hero collects the cash.
        /// </summary>
        public void PickedUpBy(PlayerRobotActor pickUpActor)
        {
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
            _owningPool.FlagFreeItem(this);
        }

        /// <summary>
        /// Maps the type to its value; for example, a Boss drop is worth 5000.
        /// </summary>
        private void UpdateCashValue()
        {
            switch (_cashType)
            {
                case CashType.Small:
                    _cashValue = 15;
                    break;
                case CashType.Medium:
                    _cashValue = 50;
                    break;
                case CashType.Large:
                    _cashValue = 200;
                    break;
                case CashType.Boss:
                    _cashValue = 5000;
                    break;
                default:
                    break;
            }
        }

        #region State Definitions
        private static ActorState ACTIVE = new ActorState("ACTIVE");
        private static ActorState FADING = new ActorState("FADING");
        private static ActorState INACTIVE = new ActorState("INACTIVE");
        #endregion
    }
}
