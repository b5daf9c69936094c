/*
 * Plays a pooled explosion sprite driven by a copied behavior asset. The pool calls OnCreateByPool
 * to build the sprite and behavior. Adding the actor to a list puts its sprite in the sprite index
 * and enters ACTIVE. EndExplosion moves it to INACTIVE, which removes the actor; removal flags it
 * free in the pool and takes the sprite out of the index.
 */
using System;
using System.Linq;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Misc;
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame
{
    public class ExplosionActor : BattlefieldSpriteActor, IPoolItem
    {
        private static ActorState ACTIVE = new ActorState("ACTIVE");
        private static ActorState INACTIVE = new ActorState("INACTIVE");

        private Pool<ExplosionActor> _owningPool;
        private AssetPackage _assetPackage;

        public ExplosionActor(Pool<ExplosionActor> owningPool, AssetPackage assetPackage)
            : base("Explosion" + owningPool.Items.Count)
        {
            _owningPool = owningPool;
            _assetPackage = assetPackage;
            UpdateEnabled = true;

            CacheActorState(ACTIVE);
            CacheActorState(INACTIVE);
        }

        public void OnCreateByPool()
        {
            SpriteRenderingData explosionData = SpriteRenderingData.Create(SpatialItemType.Dynamic, BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("RobotExplosion01"), Vector2.Zero, 1.0f, 0.2f);
            SetSpriteData(explosionData);

            // This takes a copy of the asset, not the shared one, so each explosion runs its own
            // behavior instance with sequences on the in-game sequence updater.
            BehaviorNode behavior = _assetPackage.GetAssetCopy<BehaviorNode>("RobotExplosionBehavior");
            behavior.InstantiateSequencesFromAssetLinks(this, RobotGlobals.InGameMain.SequenceUpdater, _assetPackage);

            SetBehavior(behavior);
        }

        public void OnReleaseByPool()
        {
            Behavior.UnregisterNodesFromUpdater(RobotGlobals.InGameMain.SequenceUpdater);
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
        }

        public override void OnAddToActorList()
        {
            // The sprite goes into the index before base setup and the ACTIVE request.
            BriririoEngineComponent.Instance.SpriteIndex.AddItem(SpriteData);

            base.OnAddToActorList();
            RequestStateChange(ACTIVE);
        }

        public override void OnRemoveFromActorList()
        {
            base.OnRemoveFromActorList();
            // Removal from the list is what returns the explosion to the pool, whether it comes
            // from INACTIVE or from OnReleaseByPool.
            _owningPool.FlagFreeItem(this);
            BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(SpriteData);
        }

        protected void EnterState_ACTIVE()
        {
        }

        public override void Update(float deltaSeconds)
        {
            base.Update(deltaSeconds);
        }

        protected void EnterState_INACTIVE()
        {
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
        }

        /// <summary>
        /// This only requests the state change; entering INACTIVE is what removes the actor.
        /// </summary>
        public void EndExplosion()
        {
            RequestStateChange(INACTIVE);
        }
    }
}
