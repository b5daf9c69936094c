/*
 * Defines an enemy robot that hands all construction to EnemyRobotActor and differs only by
 * overriding CreateBullet. Its bullets are HomingBulletActor instances built from the shared
 * bullet pool, asset name base and package, aimed at the hero robot and given the fizzle
 * generator.
 */
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Actor;

namespace RobotLegionLib.InGame
{
    public class RocketeerRobotActor : EnemyRobotActor
    {
        public RocketeerRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner,
            EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool,
            SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator)
            : base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
        {

        }

        protected override BulletActor CreateBullet()
        {
            BulletActor bullet = new HomingBulletActor(_bulletPool, _assetNameBase, _assetPackage, _heroRobot,
                60f, _fizzleGenerator);

            return bullet;
        }
    }
}
