/*
 * Puts a marker on an enemy ship the player has locked on to. Setting Target registers the marker
 * with that enemy and picks a random offset of up to ±64 on each axis. When added to the actor
 * list, the marker plays the lock-on sound. For 0.25 s it follows the target while shrinking from
 * scale 11 down to 1, and after that it simply follows the target. Removing it from the list
 * clears Target.
 */
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;
using RobotLegionLib.Sound;

namespace RobotLegionLib.InGame {
	public class PlayerLockOnActor : PlayfieldSpriteActor {
		private static ActorState LOCKING_IN = new ActorState("LOCKING_IN");
		private static ActorState LOCKED_ON = new ActorState("LOCKED_ON");
		
		/// <summary>
		/// Places the marker one depth unit nearer the viewer than its target.
		/// </summary>
		private const float DEPTH_OFFSET_FROM_TARGET = -1.0f;
		private const float RANDOM_OFFSET_RANGE_HALF = 64.0f;
		private const float LOCKING_IN_TIME = 0.25f;
		
		private EnemyShipActor _target;
		private Vector2 _randomTargetOffset;
		private float _timeUntilLockedOn;
		
		public PlayerLockOnActor(AssetPackage assetPackage, Pool<PlayfieldSpriteActor> owningPool) 
			: base("PlayerLockon", 10.0f, assetPackage, owningPool) {
			this.UpdateEnabled = true;
			CacheActorState(LOCKING_IN);
			CacheActorState(LOCKED_ON);
		}
		
		public EnemyShipActor Target {
			get {return _target;}
			set {
				_target = value;
				// Only a non-null target registers this lock-on and rolls a new offset.
				if (_target != null) {
					_target.OnGotLockon(this);
					// NextDouble() * 128 - 64 gives an offset in [-64, 64) on each axis.
					_randomTargetOffset = new Vector2((float)ItanoGlobals.RNG.NextDouble() * RANDOM_OFFSET_RANGE_HALF * 2.0f - RANDOM_OFFSET_RANGE_HALF,
					                                  (float)ItanoGlobals.RNG.NextDouble() * RANDOM_OFFSET_RANGE_HALF * 2.0f - RANDOM_OFFSET_RANGE_HALF);
				}
			}
		}
		
		public override void OnCreateByPool() {
			SpriteRenderingData sprData = SpriteRenderingData.Create(SpatialItemType.SOLID_COLLIDABLE, 
				PrivaLix.BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("PlayerLockon"),
				Vector2.Zero, 1.0f, 0);
			SetSpriteData(sprData);
		}
		
		public override void OnReleaseByPool() {
			ItanoGlobals.InGameMain.ActorList.RemoveActor(this);
		}
		
		public override void OnAddToActorList() {
			PrivaLix.BriririoEngineComponent.Instance.SpriteIndex.AddItem(this.SpriteData);
			base.OnAddToActorList();
			RequestStateChange(LOCKING_IN);
		}
		
		public override void OnRemoveFromActorList() {
			// Target is cleared when the marker leaves the actor list.
			Target = null;
			PrivaLix.BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(this.SpriteData);
			base.OnRemoveFromActorList();
		}
		
		public override void Update(float deltaSeconds) {
			base.Update(deltaSeconds);
		}

		private void EnterState_LOCKING_IN() {
			SoundSystem.Play(SoundDefs.lockon);
			_timeUntilLockedOn = LOCKING_IN_TIME;
		}
		
		private void Update_LOCKING_IN(float deltaSeconds) {
			if (Target != null) {
				this.Position = Target.Position + _randomTargetOffset;
				this.Depth = Target.Depth + DEPTH_OFFSET_FROM_TARGET;
				// Scale is 1 + 10 * (time left / 0.25), so it starts at 11 and shrinks to 1 as
				// locking in ends.
				this.Scale = Vector2.One * (1.0f + MathHelper.Clamp(_timeUntilLockedOn / LOCKING_IN_TIME, 0, 1) * 10);
			}
			// The timer counts down after the scale is set, so the first frame shows the full
			// size.
			_timeUntilLockedOn -= deltaSeconds;
			
			if (_timeUntilLockedOn <= 0.0f) {
				RequestStateChange(LOCKED_ON);
			}
		}

		private void EnterState_LOCKED_ON() {
		}
		
		private void Update_LOCKED_ON(float deltaSeconds) {
			// A marker with no target stays wherever it was last placed.
			if (Target != null) {
				this.Position = Target.Position + _randomTargetOffset;
				this.Depth = Target.Depth + DEPTH_OFFSET_FROM_TARGET;
			}
		}
	}
}
