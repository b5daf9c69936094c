/*
 * Specialises the missile for the player. It uses its own texture and full trail brightness, flies
 * for a random 0.5 to 1.5 seconds, and re-aims each frame at the target ship's current position
 * and depth. It reports the lock-on actor along with the damage.
 */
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
    // doesnt change state during flight, targeting system is constantly trying to get the missile on the right vector
    public class PlayerMissileActor : MissileBaseActor
    {
        private PlayerLockOnActor _lockOnActor;

        public PlayerMissileActor(AssetPackage assetPackage, Pool<PlayfieldSpriteActor> owningPool, TrailGenerator trailGenerator, Pool<PlayfieldSpriteActor> explosionPool)
            : base(assetPackage, owningPool, trailGenerator, explosionPool)
        {
        }

        public PlayerLockOnActor LockOnActor
        {
            get { return _lockOnActor; }
            set { _lockOnActor = value; }
        }

        protected override string InitialTextureName()
        {
            return "PlayerMissile";
        }

        /// <summary>
        /// NextDouble is in [0,1), so durations run from 0.5 s up to just under 1.5 s and are never
        /// zero.
        /// </summary>
        protected override float CalculateTimeToImpact()
        {
            return 0.5f + (float)ItanoGlobals.RNG.NextDouble();
        }

        protected override float TrailBrightness()
        {
            return 1.0f;
        }

        /// <summary>
        /// Updating the end point before the base computes position makes the curve-driven path
        /// chase the moving target. Depth is lerped linearly with progress: start depth 10, target
        /// depth 2 and progress 0.5 give 6.
        /// </summary>
        protected override void Update_ACTIVE(float deltaSeconds)
        {
            _endPosition = _targetShip.Position;
            _endDepth = _targetShip.Depth;
            float normalizedImpactTimer = MathHelper.Clamp(_impactTimer / _timeToImpact, 0.0f, 1.0f);
            this.Depth = MathHelper.Lerp(_startDepth, _endDepth, normalizedImpactTimer);

            base.Update_ACTIVE(deltaSeconds);
        }

        /// <summary>
        /// Casts the target to EnemyShipActor, so player missiles must only be fired at enemy
        /// ships. The lock-on actor is passed along with the damage.
        /// </summary>
        protected override void InflictDamageOnTarget()
        {
            SoundSystem.Play(SoundDefs.explosion);
            ((EnemyShipActor)_targetShip).TakeDamage(Damage, _lockOnActor);
        }
    }
}
