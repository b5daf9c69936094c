/*
 * Base sprite actor for the playfield that can live in a pool. Adding it to an actor list
 * registers it with the playfield. Removing it unregisters it and, when an owning pool was given,
 * flags it free in that pool. It also stores a playfield depth separate from the sprite data.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;

namespace RobotLegionLib.InGame
{
    // SpriteActor with:
    // - Rendering sort support
    // - Pool support
    public class PlayfieldSpriteActor : SpriteActor, IPoolItem
    {
        private Pool<PlayfieldSpriteActor> _owningPool;
        protected AssetPackage _assetPackage;
        private float _depth;
        public Vector2 PositionAdjust;

        /// <summary>
        /// owningPool may be null for actors that are not pooled; removing such an actor from its
        /// list then returns it nowhere.
        /// </summary>
        public PlayfieldSpriteActor(string name, float depth, AssetPackage assetPackage, Pool<PlayfieldSpriteActor> owningPool)
            : base(name)
        {
            _depth = depth;
            _assetPackage = assetPackage;
            _owningPool = owningPool;
        }

        public float Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        /// <summary>
        /// IPoolItem hooks, empty here; subclasses set up sprite data and behaviour in them.
        /// </summary>
        public virtual void OnCreateByPool()
        { }

        public virtual void OnReleaseByPool()
        { }

        public override void OnAddToActorList()
        {
            ItanoGlobals.InGameMain.Playfield.AddPlayfieldSprite(this);
            base.OnAddToActorList();
        }

        /// <summary>
        /// Order on removal: playfield first, then the pool release, then the base actor hook.
        /// </summary>
        public override void OnRemoveFromActorList()
        {
            ItanoGlobals.InGameMain.Playfield.RemovePlayfieldSprite(this);

            if (_owningPool != null)
            {
                _owningPool.FlagFreeItem(this);
            }

            base.OnRemoveFromActorList();
        }

        /// <summary>
        /// Empty overrides, so setting position, scale or visibility runs no extra hook in this
        /// class.
        /// </summary>
        protected override void OnSetPosition(Vector2 position)
        {
        }

        protected override void OnSetScale(Vector2 scale)
        {

        }

        protected override void OnSetVisibility(bool visibility)
        {

        }
    }
}
