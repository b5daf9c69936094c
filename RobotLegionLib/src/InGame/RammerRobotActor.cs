/*
 * Variant of the bat enemy with a shield. The shield is raised, and absorbs damage with a sound,
 * while in IDLE and WALKING, and it drops when PREPARING begins. It starts a charge only when it
 * is inside the level and within 150 units of the hero. It prepares for 0.25 to 0.75 seconds, then
 * flies at 340 with touch damage 28. The charge ends when it is out of level or more than 260
 * units from the hero, and WALKING then raises the shield again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Scene;
using PrivaLix.Asset;

namespace RobotLegionLib.InGame
{
    /// <summary>
    /// Extends the Bat Robot class to implement a rammer robot enemy, one that
    /// is shielded while walking and drops its shield to charge at the player
    /// once the player is close.
    /// </summary>
    public class RammerRobotActor : BatRobotActor
    {
        /// <summary>
        /// Each place that sets it also copies it to the shield mount's visibility, so the shield
        /// graphic matches whether damage is absorbed.
        /// </summary>
        private bool _shielded;

        private SpriteMount _shieldMount;

        private SpriteRenderingData _shieldSprite;

        public RammerRobotActor(PlayerRobotActor heroRobot,
            Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage,
            Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator) :
            base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
        {

        }

        public override void OnCreateByPool()
        {
            base.OnCreateByPool();

            // Created after base.OnCreateByPool so SpriteData exists to mount it on.
            _shieldSprite = SpriteRenderingData.Create(SpatialItemType.Dynamic,
                BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("Shield"),
                Vector2.Zero, 1f, 0.55f);
            // Mounted on the robot's sprite so it follows the robot; the position is an offset
            // from that sprite.
            _shieldMount = SpriteData.Mount(_shieldSprite);

            _shieldMount.Position = new Vector2(4f, 0f);
        }

        public override void OnAddToActorList()
        {
            base.OnAddToActorList();

            // Left unshielded when added, until IDLE or WALKING is entered.
            _shielded = false;
            _shieldMount.Visibility = _shielded;
        }

        protected override void EnterState_IDLE()
        {
            base.EnterState_IDLE();

            _shielded = true;
            _shieldMount.Visibility = _shielded;
        }

        protected override void EnterState_WALKING()
        {
            base.EnterState_WALKING();

            _shielded = true;
            _shieldMount.Visibility = _shielded;
        }

        protected override void EnterState_PREPARING()
        {
            base.EnterState_PREPARING();

            // Runs after the base entry has set the speed to zero, so the shield drops just as the
            // robot stops to aim.
            _shielded = false;
            _shieldMount.Visibility = _shielded;
        }

        protected override bool ShouldStartPreparing()
        {
            if (!RobotGlobals.InGameMain.Battlefield.OutOfLevel(this, -60f))
            {
                // Inclusive limit: a hero exactly 150 units away triggers preparing.
                float diffLength = (Position - _heroRobot.Position).Length();
                if (diffLength <= 150f) return true;
            }

            return false;
        }

        protected override float GetPreparingTime()
        {
            // NextDouble × 0.5 + 0.25 gives [0.25, 0.75) seconds, far shorter than the bat's 1 to
            // 2.
            return (float)RobotGlobals.RNG.NextDouble() * 0.5f + 0.25f;
        }

        protected override float GetFlyingMovementSpeed()
        {
            return 340f;
        }

        protected override float GetFlyingTurnSpeed()
        {
            // Same value as the inherited turn speed.
            return 15f;
        }

        protected override int GetFlyingTouchDamage()
        {
            return 28;
        }

        protected override bool ShouldFinishFlying()
        {
            // Inside the level, the charge continues only while the hero is within 260 units; at
            // 300 units it ends.
            if (!RobotGlobals.InGameMain.Battlefield.OutOfLevel(this, -60f))
            {
                float diffLength = (Position - _heroRobot.Position).Length();
                if (diffLength > 260f) return true;
                else return false;
            }

            // Uses the -60 margin rather than the bat's +60, so the charge ends as soon as that
            // check reports out of level.
            return true;
        }

        public override void TakeDamage(int damageAmount, Vector2 collisionPosition, Vector2 collisionNormal)
        {
            // Shielded hits never reach the base damage handling, so they only play the forcefield
            // sound.
            if (_shielded)
            {
                RobotLegionLib.Sound.SoundSystem.Play(RobotLegionLib.Sound.SoundDefs.forcefield);
            }
            else
            {
                base.TakeDamage(damageAmount, collisionPosition, collisionNormal);
            }
        }
    }
}
