/*
 * An enemy robot that fires from a muzzle farther out than the base enemy's and, when it dies,
 * releases a fixed number of smaller enemies taken from a separate pool. Its death handling runs
 * the base enemy's death logic first. Then, for each carried enemy, it raises the spawner's count,
 * takes a free pooled enemy, scatters it around the carrier's position and adds it to the actor
 * list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Collision;
using PrivaLix.Misc;
using PrivaLix.Input;
using PrivaLix.Asset;

using RobotLegionLib.Sound;

namespace RobotLegionLib.InGame
{
    internal class CarrierRobotActor : EnemyRobotActor
    {
        private Pool<EnemyRobotActor> _bugPool;

        /// <summary>
        /// Number of enemies released per death. It is a fixed 3 for every carrier.
        /// </summary>
        public static int BugCount
        {
            get { return 3; }
        }
        
        public CarrierRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, 
                                 EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, Pool<EnemyRobotActor> bugPool, SparkGenerator fizzleGenerator) :
            base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
        {
            _bugPool = bugPool;
        }

        public override void FireCenter()
        {
            // Same shape as the base FireCenter, but the muzzle sits 30 units ahead along the
            // body's rotation instead of 20.
            SpawnBullet(MathUtil.RotateVector2(new Vector2(30.0f, 0.0f), this.SpriteData.Rotation));
        }

        protected override void EnterState_DEAD()
        {
            // Runs the base death logic first: removal from the actor list, the spawner's death
            // notice and the cash drop. Only then are the bugs released.
            base.EnterState_DEAD();

            for (int i = 0; i < BugCount; ++i)
            {
                // Raises the spawner's count before each bug is added, so each released bug counts
                // as a spawned enemy.
                _owningSpawner.IncreaseSpawnCount();
                EnemyRobotActor carriedBug = _bugPool.GetFreeItem();
                Vector2 bugPosition = this.Position;
                // Each axis gets an offset of NextDouble()*100-50, which is between -50 and 50.
                // For example, a roll of 0.8 moves the bug 30 units from the carrier on that axis.
                bugPosition.X += (float)RobotGlobals.RNG.NextDouble() * 100 - 50;
                bugPosition.Y += (float)RobotGlobals.RNG.NextDouble() * 100 - 50;
                carriedBug.Position = bugPosition;
                RobotGlobals.InGameMain.ActorList.AddActor(carriedBug);
            }
        }

    }
}
