/*
 * Makes an enemy robot walk for a random 2.5 to 3.5 seconds, then fade out, jump to a random spot
 * near the player robot, fade back in and walk again. FADEOUT and FADEIN each last 0.3 seconds and
 * keep moving the robot. The robot is invulnerable from the start of FADEOUT until WALKING is
 * entered again, and during that span TakeDamage ignores all damage.
 */
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Misc;
using PrivaLix.Asset;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Collision;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace RobotLegionLib.InGame
{
    public class TeleporterRobotActor : EnemyRobotActor
    {
        private static ActorState FADEOUT = new ActorState("FADEOUT");
        private static ActorState FADEIN = new ActorState("FADEIN");

        private float _teleportTimer;

        public TeleporterRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator)
            : base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
        {
            CacheActorState(FADEOUT);
            CacheActorState(FADEIN);
        }

        public override void OnCreateByPool()
        {
            base.OnCreateByPool();
        }

        protected override void EnterState_WALKING()
        {
            base.EnterState_WALKING();

            _invulnerable = false;
            // NextDouble is in [0, 1), so the walk lasts at least 2.5 and under 3.5 seconds.
            // Entering WALKING also ends the invulnerability set in FADEOUT.
            _teleportTimer = (float)RobotGlobals.RNG.NextDouble() + 2.5f;
        }

        protected override void Update_WALKING(float deltaSeconds)
        {
            base.Update_WALKING(deltaSeconds);
            _teleportTimer -= deltaSeconds;

            if (_teleportTimer <= 0f)
            {
                RequestStateChange(FADEOUT);
            }
        }

        protected virtual void EnterState_FADEOUT()
        {
            _invulnerable = true;
            _teleportTimer = 0.3f;
        }

        protected void Update_FADEOUT(float deltaSeconds)
        {
            UpdateMovement(deltaSeconds);
            _teleportTimer -= deltaSeconds;

            if (_teleportTimer <= 0f)
            {
                // The jump happens at the end of the fade-out, before FADEIN starts its own
                // 0.3-second timer.
                Teleport();
                RequestStateChange(FADEIN);
            }
        }

        private void Teleport()
        {
            Vector2 newPosition = Vector2.Zero;
            int factorX = (RobotGlobals.RNG.NextDouble() >= 0.5) ? 1 : -1;
            // The horizontal distance from the player is between 147 and 232 units. A side that
            // would cross the 32-unit margin at either battlefield edge is swapped for the other:
            // with the player at x = 100, going left, an offset of 150 gives -50, below 32, so x
            // becomes 250.
            float offsetX = (float)RobotGlobals.RNG.NextDouble() * 85f + 32f + 115f;
            float heroX = _heroRobot.PositionX;

            if (factorX == -1)
            {
                if (heroX - offsetX < 32f)
                {
                    newPosition.X = heroX + offsetX;
                }
                else
                {
                    newPosition.X = heroX - offsetX;
                }
            }
            else
            {
                if (heroX + offsetX > RobotGlobals.InGameMain.Battlefield.Width - 32f)
                {
                    newPosition.X = heroX - offsetX;
                }
                else
                {
                    newPosition.X = heroX + offsetX;
                }
            }

            int factorY = (RobotGlobals.RNG.NextDouble() >= 0.5) ? 1 : -1;
            // The vertical distance runs from 47 to under 142 units, with the same margin test
            // against the battlefield's top and bottom.
            float offsetY = (float)RobotGlobals.RNG.NextDouble() * 95f + 32f + 15f;
            float heroY = _heroRobot.PositionY;

            if (factorY == -1)
            {
                if (heroY - offsetY < 32f)
                {
                    newPosition.Y = heroY + offsetY;
                }
                else
                {
                    newPosition.Y = heroY - offsetY;
                }
            }
            else
            {
                if (heroY + offsetY > RobotGlobals.InGameMain.Battlefield.Height - 32f)
                {
                    newPosition.Y = heroY - offsetY;
                }
                else
                {
                    newPosition.Y = heroY + offsetY;
                }
            }

            // The new position is absolute, built only from the player's position and the random
            // offsets.
            this.Position = newPosition;
        }

        protected void EnterState_FADEIN()
        {
            _teleportTimer = 0.3f;
        }

        protected void Update_FADEIN(float deltaSeconds)
        {
            UpdateMovement(deltaSeconds);
            _teleportTimer -= deltaSeconds;

            if (_teleportTimer <= 0f)
            {
                RequestStateChange(WALKING);
            }
        }

        public override void OnPlayerTouch()
        {
            // A touch turns off the cash drop and deals full HP as damage, and that damage does
            // nothing while the robot is invulnerable.
            _leaveCash = false;
            TakeDamage(MaxHp, this.Position, Vector2.UnitY);
        }

        public override void TakeDamage(int damageAmount, Vector2 collisionPosition, Vector2 collisionNormal)
        {
            if (!_invulnerable)
            {
                base.TakeDamage(damageAmount, collisionPosition, collisionNormal);
            }
        }
    }
}
