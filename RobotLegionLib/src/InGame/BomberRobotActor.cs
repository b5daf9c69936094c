/*
 * Enemy robot that destroys itself when it touches the player and leaves no cash behind.
 * Everything else is inherited from EnemyRobotActor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using PrivaLix;
using PrivaLix.Asset;
using PrivaLix.Misc;

namespace RobotLegionLib.InGame
{
    internal class BomberRobotActor : EnemyRobotActor
    {
        public BomberRobotActor( PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator )
            : base( heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator )
        {
        }

        public override void OnPlayerTouch()
        {
            // Cleared before the lethal hit so the cash drop is already switched off when
            // TakeDamage runs.
            _leaveCash = false;
            // A single hit equal to the robot's full MaxHp, applied at its own position.
            TakeDamage( MaxHp, Position, Vector2.UnitY );
        }
    }
}
