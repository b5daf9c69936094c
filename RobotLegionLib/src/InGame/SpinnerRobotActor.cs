/*
 * Enemy robot whose turret spins on its own instead of aiming. While the robot is idle or walking,
 * its aiming direction turns at a fixed rate, and its center fire releases four bullets in a
 * diagonal cross. The turret angle is reset whenever the actor is added to the actor list, so a
 * robot reused from its pool starts aiming along +X again.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Misc;
using PrivaLix.Asset;
using PrivaLix;
#endregion

namespace RobotLegionLib.InGame
{
    public class SpinnerRobotActor : EnemyRobotActor
    {
        private float _currentTurretRotation;
        /// <summary>
        /// This rate is in degrees per second and is converted to radians on each update, so one
        /// full turn takes 3 seconds.
        /// </summary>
        const float TURRET_SPIN_RATE = 120.0f;

        public SpinnerRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator)
            : base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
        {
        }

        public override void OnAddToActorList()
        {
            base.OnAddToActorList();

            _currentTurretRotation = 0.0f;
        }

        protected override void Update_IDLE(float deltaSeconds)
        {
            base.Update_IDLE(deltaSeconds);

            UpdateTurret(deltaSeconds);
        }

        protected override void Update_WALKING(float deltaSeconds)
        {
            base.Update_WALKING(deltaSeconds);

            UpdateTurret(deltaSeconds);
        }

        private void UpdateTurret(float deltaSeconds)
        {
            _currentTurretRotation += MathHelper.ToRadians(TURRET_SPIN_RATE) * deltaSeconds;
            // This wraps the angle back below 2π so the float does not grow without bound; a
            // single subtraction is enough as long as one frame's step is less than a full turn.
            if (_currentTurretRotation > MathHelper.TwoPi)
            {
                _currentTurretRotation -= MathHelper.TwoPi;
            }

            // The aiming direction is the unit X vector rotated by the turret angle.
            this.SetAimingDirection(MathUtil.RotateVector2(Vector2.UnitX, _currentTurretRotation));
        }

        public override void FireCenter()
        {
            // The four angles are 45, 135, 225 and 315 degrees, added to the sprite's current
            // rotation. Each SpawnBullet call gets the (30, 0) vector and the unit X vector, both
            // rotated to that same angle.
            float startAngle = 45.0f;
            const float angleInc = 90.0f;
            for (int i = 0; i < 4; i++)
            {
                SpawnBullet(MathUtil.RotateVector2(new Vector2(30.0f, 0.0f), SpriteData.Rotation + MathHelper.ToRadians(startAngle)), MathUtil.RotateVector2(Vector2.UnitX, SpriteData.Rotation + MathHelper.ToRadians(startAngle)));

                startAngle += angleInc;
            }
        }
    }
}
