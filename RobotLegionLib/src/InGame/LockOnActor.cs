/*
 * Draws the reticule that marks where an enemy missile will land. Its MissileActor creates it,
 * adds it to the actor list and removes it along with the missile, places it at the missile's end
 * point, and passes each missile state change on to it. It starts out hidden. When it becomes
 * active, it grows from nothing and spins from 360° to 0° while sliding from the missile's sprite
 * position to that end point, over about 0.57 s. IsDanger is set by the missile.
 */
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame {
	public class LockOnActor : SpriteActor {
		private static ActorState ACTIVE = new ActorState("ACTIVE");
		private static ActorState DAMAGING = new ActorState("DAMAGING");
		private static ActorState HIT = new ActorState("HIT");
		private static ActorState INACTIVE = new ActorState("INACTIVE");
		
		private AssetPackage _assetPackage;
		private MissileActor _owningMissile;
		private float _entryLerp;
		private Vector2 _targetPosition;
		private bool _bDanger;
		
		public LockOnActor(AssetPackage assetPackage, MissileActor owningMissile) 
			: base("LockOn") {
			// Updates are switched on at construction.
			this.UpdateEnabled = true;
			_assetPackage = assetPackage;
			_owningMissile = owningMissile;
			CacheActorState(ACTIVE);
			CacheActorState(DAMAGING);
			CacheActorState(HIT);
			CacheActorState(INACTIVE);
		}
		
		public bool IsDanger {
			get {return _bDanger;}
			set {_bDanger = value;}
		}
		
		public virtual void OnCreateByPool() {
			SpriteRenderingData sprData = SpriteRenderingData.Create(SpatialItemType.SOLID_COLLIDABLE, 
				BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("ReticuleSquareYellow"),
				Vector2.Zero, 1.0f, 0);
			SetSpriteData(sprData);
			
			// A copy of the behavior asset is made for each reticule, so its sequences are bound
			// to this actor alone.
			BehaviorNode behavior = _assetPackage.GetAssetCopy<BehaviorNode>("ReticuleBehavior");
			behavior.InstantiateSequencesFromAssetLinks(this, ItanoGlobals.InGameMain.SequenceUpdater, _assetPackage);
			this.SetBehavior(behavior);
		}
		
		public virtual void OnReleaseByPool() {
			// Behavior nodes are unregistered from the sequence updater before the actor leaves
			// the list.
			this.Behavior.UnregisterNodesFromUpdater(ItanoGlobals.InGameMain.SequenceUpdater);
			ItanoGlobals.InGameMain.ActorList.RemoveActor(this);
		}
		
		public override void OnAddToActorList() {
			BriririoEngineComponent.Instance.SpriteIndex.AddItem(this.SpriteData);
			base.OnAddToActorList();
			// Requests INACTIVE and processes it right away, so the reticule starts hidden.
			RequestStateChange(INACTIVE);
			ProcessStateChange();
		}
		
		public override void OnRemoveFromActorList() {
			BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(this.SpriteData);
			base.OnRemoveFromActorList();
		}

		private void EnterState_INACTIVE() {
			this.Visibility = false;
		}
		
		private void EnterState_ACTIVE() {
			this.Visibility = true;
			_entryLerp = 0.0f;
			// The end point written by MissileActor.FireAtPosition is saved as the place the slide
			// ends.
			_targetPosition = this.Position;
		}
		
		private void Update_ACTIVE(float deltaSeconds) {
			if (_entryLerp < 1.0f) {
				// At 1.75 per second the entry blend takes about 0.57 s; once it reaches 1 the
				// block stops and leaves the reticule at the target.
				_entryLerp = MathHelper.Clamp(_entryLerp + 1.75f * deltaSeconds, 0, 1);
				this.SpriteData.Scale = Vector2.One * MathHelper.SmoothStep(0,1,_entryLerp);
				this.SpriteData.RotationDegrees = MathHelper.SmoothStep(360,0,_entryLerp);
				this.PositionX = MathHelper.SmoothStep(_owningMissile.SpriteData.Position.X,_targetPosition.X, _entryLerp);
				this.PositionY = MathHelper.SmoothStep(_owningMissile.SpriteData.Position.Y,_targetPosition.Y, _entryLerp);
			}
		}
	}
}
