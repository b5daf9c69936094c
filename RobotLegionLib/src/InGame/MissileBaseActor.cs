/*
 * Drives a pooled projectile from launch to impact. FireAtTarget or FireAtPosition records the
 * start and end points and requests ACTIVE. Entering ACTIVE picks two random flight curves, and
 * each ACTIVE update moves the sprite along them while dropping trail particles. Once the elapsed
 * time passes the computed time to impact, the missile steps through DAMAGING to HIT, which
 * damages the target ship, scatters three explosions from the shared explosion pool and requests
 * INACTIVE. Requesting INACTIVE through RequestMissileStateChange also takes the missile off its
 * actor list, which returns it to its pool. Subclasses tune texture, flight time, trail brightness
 * and the damage call through the virtual hooks.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using RobotLegionLib.Sound;

namespace RobotLegionLib.InGame
{
    public abstract class MissileBaseActor : PlayfieldSpriteActor
    {
        /// <summary>
        /// Ship the missile was fired at. FireAtPosition sets it, and it is read again when damage
        /// is dealt, so it must be non-null by HIT.
        /// </summary>
        protected ShipActor _targetShip;

        /// <summary>
        /// Seconds the flight should last, fixed on entering ACTIVE. _impactTimer counts up from
        /// zero, and their ratio, clamped to 0..1, is the progress fed to the flight curves.
        /// </summary>
        protected float _timeToImpact;
        protected float _impactTimer;
        protected Vector2 _startPosition;
        protected Vector2 _endPosition;
        protected float _startDepth;
        protected float _endDepth;
        /// <summary>
        /// One curve per axis, drawn independently from the shared list, so X and Y can advance at
        /// different rates over the same time and the path need not be straight.
        /// </summary>
        private Curve _flightCurveX;
        private Curve _flightCurveY;
        /// <summary>
        /// Toggles between 0 and 1 on each ACTIVE update, and a trail is spawned only while it is
        /// 0, so on every other update.
        /// </summary>
        private int _spawnTrailCounter;

        protected TrailGenerator _trailGenerator;
        protected Pool<PlayfieldSpriteActor> _explosionPool;

        private float _damage;

        /// <summary>
        /// States shared by every missile, each registered with CacheActorState in the constructor.
        /// A fired missile moves from ACTIVE to DAMAGING, then HIT, then INACTIVE.
        /// </summary>
        protected static ActorState ACTIVE = new ActorState("ACTIVE");
        protected static ActorState DAMAGING = new ActorState("DAMAGING");
        protected static ActorState HIT = new ActorState("HIT");
        protected static ActorState INACTIVE = new ActorState("INACTIVE");

        /// <summary>
        /// Playfield depth starts at 10 until FireAtPosition sets the launch depth.
        /// </summary>
        public MissileBaseActor(AssetPackage assetPackage, Pool<PlayfieldSpriteActor> owningPool, TrailGenerator trailGenerator, Pool<PlayfieldSpriteActor> explosionPool)
            : base("Missile", 10.0f, assetPackage, owningPool)
        {
            UpdateEnabled = true;

            _trailGenerator = trailGenerator;
            _explosionPool = explosionPool;

            CacheActorState(ACTIVE);
            CacheActorState(DAMAGING);
            CacheActorState(HIT);
            CacheActorState(INACTIVE);
        }

        public float Damage
        {
            get { return _damage; }
            set { _damage = value; }
        }

        protected virtual string InitialTextureName()
        {
            return "EnemyMissile";
        }

        public override void OnCreateByPool()
        {
            base.OnCreateByPool();

            // scale/texture will overridden at launch time, just default to some "base config" here
            SpriteRenderingData spriteData = SpriteRenderingData.Create(SpatialItemType.GENERIC, BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(InitialTextureName()), Vector2.Zero, 1.0f, 0.0f);
            SetSpriteData(spriteData);
        }

        /// <summary>
        /// Removes the missile from the in-game actor list before the base release hook runs.
        /// </summary>
        public override void OnReleaseByPool()
        {
            ItanoGlobals.InGameMain.ActorList.RemoveActor(this);
            base.OnReleaseByPool();
        }

        /// <summary>
        /// Registers the sprite with the sprite index, then enters INACTIVE at once so a freshly
        /// added missile stays hidden until fired. Because this resets the state, firing has to
        /// come after adding. Plain RequestStateChange is used so the missile is not taken straight
        /// back off the list.
        /// </summary>
        public override void OnAddToActorList()
        {
            BriririoEngineComponent.Instance.SpriteIndex.AddItem(_spriteData);
            base.OnAddToActorList();

            RequestStateChange(INACTIVE);
            ProcessStateChange();
        }

        /// <summary>
        /// Mirrors OnAddToActorList: the sprite leaves the sprite index only after the base removal
        /// hook, which also hands the actor back to its pool.
        /// </summary>
        public override void OnRemoveFromActorList()
        {
            base.OnRemoveFromActorList();
            BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(_spriteData);
        }

        /// <summary>
        /// Wraps RequestStateChange so that going INACTIVE also removes the missile from the list
        /// that owns it. That runs OnRemoveFromActorList and frees the missile back to its pool. A
        /// missile with no owning list only changes state.
        /// </summary>
        protected virtual void RequestMissileStateChange(ActorState newState)
        {
            RequestStateChange(newState);

            if (newState == INACTIVE)
            {
                if (OwningList != null)
                {
                    OwningList.RemoveActor(this);
                }
            }
        }

        public override void Update(float deltaSeconds)
        {
            base.Update(deltaSeconds);
            // The timer grows in every state, but it is only read in ACTIVE, where it is reset on
            // entry.
            _impactTimer += deltaSeconds;
        }

        protected void EnterState_INACTIVE()
        {
            Visibility = false;
        }

        /// <summary>
        /// Flight duration in seconds. The base uses a fixed 1 second, and overrides may compute a
        /// value that can be zero.
        /// </summary>
        protected virtual float CalculateTimeToImpact()
        {
            return 1.0f;
        }

        protected virtual float TrailBrightness()
        {
            return 0.6f;
        }

        /// <summary>
        /// Shows the missile, restarts the flight clock and fixes the duration and flight curves
        /// for this launch. FireAtPosition must already have stored the start and end points.
        /// </summary>
        protected void EnterState_ACTIVE()
        {
            Visibility = true;
            _impactTimer = 0.0f;

            _timeToImpact = CalculateTimeToImpact();
            if (_timeToImpact == 0.0f)
            {
                _timeToImpact = 0.01f; // avoiding divide by zero in case animation time is 0
                // this occurs if _timeToImpact is calculated with a distance of zero between the two objects
            }

            // The upper bound of RNG.Next is exclusive, so any index from 0 to Count-1 can come
            // up, and the same curve may be picked for both axes.
            _flightCurveX = ItanoGlobals.InGameMain.MissileFlightCurves[ItanoGlobals.RNG.Next(0, ItanoGlobals.InGameMain.MissileFlightCurves.Count)];
            _flightCurveY = ItanoGlobals.InGameMain.MissileFlightCurves[ItanoGlobals.RNG.Next(0, ItanoGlobals.InGameMain.MissileFlightCurves.Count)];
        }

        /// <summary>
        /// Position is the start plus the start-to-end offset, scaled per axis by the curve value
        /// at the current progress. Example: start (0,0), end (200,100), duration 1 s and timer
        /// 0.25 s give progress 0.25, so X = 200 * curveX(0.25) and Y = 100 * curveY(0.25). Depth
        /// is not changed here.
        /// </summary>
        protected virtual void Update_ACTIVE(float deltaSeconds)
        {
            float normalizedImpactTimer = MathHelper.Clamp(_impactTimer / _timeToImpact, 0.0f, 1.0f);
            base.PositionX = _startPosition.X + (_endPosition.X - _startPosition.X) * _flightCurveX.Evaluate(normalizedImpactTimer);
            base.PositionY = _startPosition.Y + (_endPosition.Y - _startPosition.Y) * _flightCurveY.Evaluate(normalizedImpactTimer);

            if (_spawnTrailCounter == 0)
            {
                _trailGenerator.SpawnTrail(_spriteData.Position, _spriteData.Scale, _spriteData.Depth, TrailBrightness());
            }
            _spawnTrailCounter = (_spawnTrailCounter + 1) % 2; // perf boost to reduce number of trails, while also keeping them pretty dense

            // Progress is clamped at 1, so on the update where the timer passes the duration, the
            // missile sits at its end point when DAMAGING is requested.
            if (_impactTimer > _timeToImpact)
            {
                RequestMissileStateChange(DAMAGING);
            }
        }

        /// <summary>
        /// Aims at the ship's position at the moment of firing; the base flight does not follow the
        /// ship afterwards.
        /// </summary>
        public virtual void FireAtTarget(Vector2 launchPosition, float launchDepth, ShipActor targetShip)
        {
            FireAtPosition(launchPosition, launchDepth, targetShip, targetShip.Position);
        }

        /// <summary>
        /// Sets both the current and starting position and depth to the launch values, stores the
        /// end point and the target's depth, then requests ACTIVE. targetShip is dereferenced here,
        /// so it cannot be null.
        /// </summary>
        public virtual void FireAtPosition(Vector2 launchPosition, float launchDepth, ShipActor targetShip, Vector2 position)
        {
            _targetShip = targetShip;
            Position = _startPosition = launchPosition;
            Depth = _startDepth = launchDepth;
            _endPosition = position;
            _endDepth = _targetShip.Depth;

            RequestMissileStateChange(ACTIVE);
        }

        /// <summary>
        /// Passes straight on to HIT, giving subclasses a one-update point to override between
        /// impact and damage.
        /// </summary>
        protected virtual void Update_DAMAGING(float deltaSeconds)
        {
            RequestStateChange(HIT);
        }

        /// <summary>
        /// Deals damage first, then places three explosions at random offsets around the impact
        /// point, each with a random full-turn rotation. Finally INACTIVE releases the missile.
        /// </summary>
        protected void EnterState_HIT()
        {
            InflictDamageOnTarget();

            for (int a = 0; a < 3; ++a)
            {
                PlayfieldSpriteActor explosion = _explosionPool.GetFreeItem();
                // NextDouble lies in [0,1), so each offset falls in [-48,48) units.
                explosion.Position = Position + new Vector2((float)ItanoGlobals.RNG.NextDouble() * 96.0f - 48.0f, (float)ItanoGlobals.RNG.NextDouble() * 96.0f - 48.0f);
                explosion.Depth = Depth;
                explosion.SpriteData.Rotation = (float)ItanoGlobals.RNG.NextDouble() * (float)(Math.PI * 2.0f);
                explosion.SpriteData.Scale = Vector2.One;

                ItanoGlobals.InGameMain.ActorList.AddActor(explosion);
            }

            RequestMissileStateChange(INACTIVE);
        }

        /// <summary>
        /// Plays the close explosion sound and applies _damage through ShipActor.TakeDamage, which
        /// ignores it unless the ship can take damage.
        /// </summary>
        protected virtual void InflictDamageOnTarget()
        {
            SoundSystem.Play(SoundDefs.explosion_close);
            _targetShip.TakeDamage(_damage);
        }
    }
}
