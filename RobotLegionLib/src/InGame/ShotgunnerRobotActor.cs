/*
 * An enemy robot that fires three bullets at once instead of one. All three leave from a point 20
 * units ahead along the sprite's facing. The middle bullet uses SpawnBullet's default direction,
 * and the two outer bullets are turned 30 degrees to either side of the aiming angle.
 */
#region using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
#endregion

namespace RobotLegionLib.InGame {
	public class ShotgunnerRobotActor : EnemyRobotActor {
		public ShotgunnerRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, 
		                                                    SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator) : 
				base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator) {
		}
		
		/// <summary>
		/// The spread is measured from AimingDirection. The spawn offset uses SpriteData.Rotation,
		/// so the two can differ if the sprite has not yet turned to the aim.
		/// </summary>
		public override void FireCenter() {
			float spread = MathHelper.ToRadians(30.0f); 
			float angle = MathUtil.Vector2ToRadians(AimingDirection);
			Vector2 spawnOffset = MathUtil.RotateVector2(new Vector2(20.0f, 0.0f), SpriteData.Rotation);
			SpawnBullet(spawnOffset, MathUtil.RotateVector2(Vector2.UnitX, angle - spread));
			SpawnBullet(spawnOffset);
			SpawnBullet(spawnOffset, MathUtil.RotateVector2(Vector2.UnitX, angle + spread));
		}
	}
}
