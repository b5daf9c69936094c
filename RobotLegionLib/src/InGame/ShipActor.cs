/*
 * Shared ship logic for the playfield: a pooled actor with its own behaviour tree, hit points and
 * a SPAWNING, ACTIVE, DYING, DEAD, INACTIVE lifecycle. Being added to the actor list enters
 * SPAWNING, which refills HP and passes to ACTIVE on the next update. TakeDamage lowers HP only
 * while the ship can take damage and requests DYING at zero. DYING scatters explosions from the
 * explosion pool for one to one and a half seconds, then the ship goes DEAD and INACTIVE. Each
 * update also turns _movementDirection into movement adjusted by a hook, plus a smoothed bank
 * rotation and pitch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;

namespace RobotLegionLib.InGame
{
    public abstract class ShipActor : PlayfieldSpriteActor
    {
        protected static ActorState INACTIVE = new ActorState("INACTIVE");
        protected static ActorState SPAWNING = new ActorState("SPAWNING");
        protected static ActorState ACTIVE = new ActorState("ACTIVE");
        protected static ActorState DYING = new ActorState("DYING");
        protected static ActorState DEAD = new ActorState("DEAD");
        private const float INPUT_DEADZONE = 0.25f; // below 25% controller thumbstick movement is considered a "zero"
        private const float MOVE_UNITS_PER_SECOND = 500.0f; // how many pixels the ship can move per second, at 100% input deviation
        private const float ROTATION_TURN_RATE = 8.0f; // how quickly we transition to the new desired rotation
        private const float MAX_ROTATION = (float)Math.PI / 4.0f; // 45deg rotation, the ships rotate to look in the direction theyre moving
        private const float PITCH_CHANGE_RATE = 10.0f; // how quickly we transition to the new pitch

        protected float _normalizedPitch; // how much the ship is pitching up or down. this is used in a pixel shader
        /// <summary>
        /// Input in -1..1 per axis. Its length gates movement, and each axis separately gates
        /// banking and pitch.
        /// </summary>
        protected Vector2 _movementDirection;

        protected Pool<PlayfieldSpriteActor> _missilePool;
        private Pool<PlayfieldSpriteActor> _explosionPool;

        /// <summary>
        /// Refilled from GetMaxHp on entering SPAWNING and reduced by TakeDamage; it can go below
        /// zero.
        /// </summary>
        protected float _currentHp;

        /// <summary>
        /// _dyingTimer counts down the DYING phase. _dyingExplosionTimer spaces the extra
        /// explosions and is not reset on entry, so it starts at zero for a new ship or at whatever
        /// the last death left.
        /// </summary>
        private float _dyingTimer;
        private float _dyingExplosionTimer;
        /// <summary>
        /// Called with the new HP after each accepted hit, if set.
        /// </summary>
        public OnHpChangeDelegate OnHpChange;
        public delegate void OnHpChangeDelegate(float newHp);

        public ShipActor(string name, float depth, AssetPackage assetPackage, Pool<PlayfieldSpriteActor> owningPool,
            Pool<PlayfieldSpriteActor> missilePool, Pool<PlayfieldSpriteActor> explosionPool)
            : base(name, depth, assetPackage, owningPool)
        {
            UpdateEnabled = true;

            _missilePool = missilePool;
            _explosionPool = explosionPool;

            CacheActorState(INACTIVE);
            CacheActorState(SPAWNING);
            CacheActorState(ACTIVE);
            CacheActorState(DYING);
            CacheActorState(DEAD);
        }

        public float CurrentHp
        {
            get { return _currentHp; }
        }

        public float NormalizedPitch
        {
            get { return _normalizedPitch; }
        }

        protected abstract string GetBaseTextureName();
        protected abstract string GetBehaviorName();
        public virtual float GetMaxHp()
        {
            return 3.0f;
        }

        /// <summary>
        /// Each pooled ship gets its own copy of the behaviour asset, whose sequences are bound to
        /// this actor and registered with the shared sequence updater. OnReleaseByPool unregisters
        /// them.
        /// </summary>
        public override void OnCreateByPool()
        {
            base.OnCreateByPool();

            // scale/texture will be overridden at spawn time, just default to some "base config" here
            SpriteRenderingData spriteData = SpriteRenderingData.Create(SpatialItemType.GENERIC, BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(GetBaseTextureName()), Vector2.Zero, 1.0f, 0.0f);
            SetSpriteData(spriteData);

            BehaviorNode behavior = _assetPackage.GetAssetCopy<BehaviorNode>(GetBehaviorName());
            behavior.InstantiateSequencesFromAssetLinks(this, ItanoGlobals.InGameMain.SequenceUpdater, _assetPackage);
            SetBehavior(behavior);
        }

        public override void OnReleaseByPool()
        {
            Behavior.UnregisterNodesFromUpdater(ItanoGlobals.InGameMain.SequenceUpdater);
            ItanoGlobals.InGameMain.ActorList.RemoveActor(this);

            base.OnReleaseByPool();
        }

        /// <summary>
        /// The sprite joins the sprite index before the base registers with the playfield. SPAWNING
        /// is processed at once, so visibility and HP are set within this call.
        /// </summary>
        public override void OnAddToActorList()
        {
            BriririoEngineComponent.Instance.SpriteIndex.AddItem(_spriteData);
            base.OnAddToActorList();

            RequestStateChange(ShipActor.SPAWNING);
            ProcessStateChange();
        }

        /// <summary>
        /// INACTIVE is entered before the sprite leaves the index and before the base hook returns
        /// the ship to its pool.
        /// </summary>
        public override void OnRemoveFromActorList()
        {
            RequestStateChange(INACTIVE);
            ProcessStateChange();

            BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(_spriteData);
            base.OnRemoveFromActorList();
        }

        protected virtual void ClampDesiredPosition(ref Vector2 desiredPosition)
        {
        }

        protected virtual float InputDeadZone()
        {
            return INPUT_DEADZONE;
        }

        protected virtual float MoveUnitsPerSecond()
        {
            return MOVE_UNITS_PER_SECOND;
        }

        protected virtual float RotationTurnRate()
        {
            return ROTATION_TURN_RATE;
        }

        protected virtual float MaxRotation()
        {
            return MAX_ROTATION;
        }

        public virtual float DepthMovePerSecond()
        {
            return 60.0f;
        }

        protected virtual float PitchChangeRate()
        {
            return PITCH_CHANGE_RATE;
        }

        /// <summary>
        /// Example with the default 3 HP: a 1-damage hit leaves 2 and notifies listeners, and a
        /// third such hit leaves 0 and requests DYING. While the ship cannot take damage, the hit
        /// is dropped without notification.
        /// </summary>
        public virtual void TakeDamage(float damage)
        {
            if (CanTakeDamage())
            {
                _currentHp -= damage;
                if (OnHpChange != null)
                    OnHpChange(_currentHp);

                if (_currentHp <= 0.0f)
                {
                    RequestStateChange(DYING);
                }
            }
        }

        /// <summary>
        /// By default only ACTIVE ships take damage, so spawning, dying or dead ships ignore hits.
        /// </summary>
        protected virtual bool CanTakeDamage()
        {
            return (CurrentState == ACTIVE);
        }

        public override void Update(float deltaSeconds)
        {
            base.Update(deltaSeconds);

            // calculate movement in x/y
            if (_movementDirection.Length() > InputDeadZone())
            {
                Vector2 desiredNewPosition = Position + MoveUnitsPerSecond() * deltaSeconds * _movementDirection;

                // Subclasses may adjust the target point in place before it is applied.
                ClampDesiredPosition(ref desiredNewPosition);

                Position = desiredNewPosition;
            }

            // calculate rotation bank
            float desiredRotation = 0.0f;
            // Banking only follows X beyond the deadzone; otherwise the rotation eases back to 0.
            // Full right (X = 1) aims at MaxRotation, a quarter pi.
            if (_movementDirection.X < -InputDeadZone() || _movementDirection.X > InputDeadZone())
            {
                desiredRotation = _movementDirection.X * MaxRotation();
            }
            // Moves a fraction RotationTurnRate * deltaSeconds of the remaining gap each frame: at
            // rate 8 and 0.016 s, about 13%.
            _spriteData.Rotation = MathHelper.Lerp(_spriteData.Rotation, desiredRotation, RotationTurnRate() * deltaSeconds);

            // calculate pitch
            float desiredPitch = 0.5f;
            // Neutral pitch is 0.5. Beyond the deadzone, Y = -1 aims at 0 and Y = 1 aims at 1,
            // eased at PitchChangeRate like the bank.
            if (_movementDirection.Y < -InputDeadZone() || _movementDirection.Y > InputDeadZone())
            {
                desiredPitch = (_movementDirection.Y + 1.0f) * 0.5f;    // map -1->1 to 0->1
            }
            _normalizedPitch = MathHelper.Lerp(_normalizedPitch, desiredPitch, PitchChangeRate() * deltaSeconds);
        }

        protected virtual void EnterState_SPAWNING()
        {
            Visibility = true;
            _currentHp = GetMaxHp();
        }

        /// <summary>
        /// A spawning ship becomes ACTIVE on its first update; overrides may hold it in SPAWNING
        /// longer.
        /// </summary>
        protected virtual void Update_SPAWNING(float deltaSeconds)
        {
            RequestStateChange(ACTIVE);
        }

        protected virtual void EnterState_ACTIVE()
        {
        }

        protected virtual void Update_ACTIVE(float deltaSeconds)
        {
        }

        /// <summary>
        /// Bursts GetDeathExplosionCount explosions at once and picks the dying duration.
        /// </summary>
        protected virtual void EnterState_DYING()
        {
            for (int a = 0; a < GetDeathExplosionCount(); ++a)
            {
                SpawnExplosion();
            }
            _dyingTimer = SetDyingTimer();
        }

        /// <summary>
        /// Returns the dying duration: 1 s plus up to 0.5 s at random.
        /// </summary>
        protected virtual float SetDyingTimer()
        {
            return 1.0f + (float)ItanoGlobals.RNG.NextDouble() * 0.5f;
        }

        protected virtual int GetDeathExplosionCount()
        {
            return 6;
        }

        /// <summary>
        /// With the defaults, a single explosion appears every 0.125 to 0.375 s. When the 1 to 1.5
        /// s timer runs out, another burst of six follows and DEAD is requested.
        /// </summary>
        protected virtual void Update_DYING(float deltaSeconds)
        {
            _dyingTimer -= deltaSeconds;

            if (_dyingTimer <= 0.0f)
            {
                // spawn a few last ones on state transition
                for (int a = 0; a < GetDeathExplosionCount(); ++a)
                {
                    SpawnExplosion();
                }

                RequestStateChange(DEAD);
            }

            _dyingExplosionTimer -= deltaSeconds;
            if (_dyingExplosionTimer <= 0.0f)
            {
                SpawnExplosion();
                _dyingExplosionTimer = (float)ItanoGlobals.RNG.NextDouble() * 0.25f + 0.125f;
            }
        }

        /// <summary>
        /// Takes a free explosion from the pool and places it within 64 units of the ship on each
        /// axis, at the ship's depth, with random rotation and unit scale. Then it adds the
        /// explosion to the actor list.
        /// </summary>
        private void SpawnExplosion()
        {
            PlayfieldSpriteActor explosion = _explosionPool.GetFreeItem();
            explosion.Position = Position + new Vector2((float)ItanoGlobals.RNG.NextDouble() * 128.0f - 64.0f, (float)ItanoGlobals.RNG.NextDouble() * 128.0f - 64.0f);
            explosion.Depth = Depth;
            explosion.SpriteData.Rotation = (float)ItanoGlobals.RNG.NextDouble() * (float)(Math.PI * 2.0f);
            explosion.SpriteData.Scale = Vector2.One;

            ItanoGlobals.InGameMain.ActorList.AddActor(explosion);
        }

        /// <summary>
        /// Hides the ship and moves straight on to INACTIVE.
        /// </summary>
        protected virtual void EnterState_DEAD()
        {
            Visibility = false;
            RequestStateChange(INACTIVE);
        }

        protected virtual void EnterState_INACTIVE()
        {
        }
    }
}
