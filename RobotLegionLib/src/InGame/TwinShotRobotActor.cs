/*
 * Enemy robot whose bullets are homing bullets tied to the hero, and which can fire two at once.
 */
using PrivaLix;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame
{
  public class TwinShotRobotActor : EnemyRobotActor
  {
    public TwinShotRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator)
      : base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
    {
    }

    protected override BulletActor CreateBullet()
    {
      return new HomingBulletActor(_bulletPool, _assetNameBase, _assetPackage, _heroRobot, 30f, _fizzleGenerator);
    }

    public void FireTwin()
    {
      // Each bullet's offset, (20, -10) or (20, 10), is rotated by the robot's rotation turned 27
      // degrees to one side or the other.
      SpawnBullet(MathUtil.RotateVector2(new Vector2(20f, -10f), SpriteData.Rotation - MathHelper.ToRadians(27f)));
      SpawnBullet(MathUtil.RotateVector2(new Vector2(20f, 10f), SpriteData.Rotation + MathHelper.ToRadians(27f)));
    }
  }
}
