/*
 * Moves the player's aiming reticule and builds up lock-ons on enemies near it. Each call to
 * TargetEnemyActors checks every active enemy. An enemy that can be targeted and whose sprite lies
 * within 96 units of the reticule gains lock-on points at 6 per second, and the player ship is
 * told to add a lock-on when the enemy reports a new whole one. Any other enemy loses its partial
 * progress.
 */
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Collision;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame {
	public class PlayerReticuleActor : SpriteActor {
		
		private const float TARGETING_RADIUS = 96f;
		/// <summary>
		/// The squared radius lets the range test skip a square root.
		/// </summary>
		private const float TARGETING_RADIUS_SQUARED = TARGETING_RADIUS * TARGETING_RADIUS;
		private const float LOCKON_POINTS_PER_SECOND = 6.0f;
			
		private AssetPackage _assetPackage;
		private PlayerShipActor _playerShip;
		
		public PlayerReticuleActor(AssetPackage assetPackage, PlayerShipActor playerShip) 
			: base("PlayerReticule") {
			_assetPackage = assetPackage;
			_playerShip = playerShip;
		}
		
		public virtual void OnCreateByPool() {
			SpriteRenderingData sprData = SpriteRenderingData.Create(SpatialItemType.SOLID_COLLIDABLE, 
				BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("PlayerReticule"),
				Vector2.Zero, 1.0f, 0);
			SetSpriteData(sprData);
		}
		
		public virtual void OnReleaseByPool() {
			ItanoGlobals.InGameMain.ActorList.RemoveActor(this);
		}
		
		public override void OnAddToActorList() {
			BriririoEngineComponent.Instance.SpriteIndex.AddItem(this.SpriteData);
			base.OnAddToActorList();
		}
		
		public override void OnRemoveFromActorList() {
			base.OnRemoveFromActorList();
			BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(this.SpriteData);
		}
		
		
		public void TargetEnemyActors(float deltaSeconds, float missileDamage) {
			// Caller passes the frame time and missile damage; e.g. at 60 fps an enemy in range
			// gains 0.1 points per frame, enough for a new lock-on about every ten frames.
			foreach (EnemyShipActor enemy in ItanoGlobals.InGameMain.ActiveEnemies) {
				if (enemy.IsTargetable()) {
					if ((enemy.SpriteData.Position - this.Position).LengthSquared() < TARGETING_RADIUS_SQUARED) {
						if (!enemy.AddLockonPoints(LOCKON_POINTS_PER_SECOND * deltaSeconds, missileDamage)) {
							// Both continue statements skip ClearFractionalLockon, so only enemies
							// out of range or not targetable lose partial points.
							continue;
						}
						_playerShip.AddLockon(enemy);
						continue;
					}
				}
				enemy.ClearFractionalLockon();
			}
		}
	}
}
