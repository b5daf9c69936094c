using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix.Spatial;

namespace PrivaLix.Sprite
{
    /// <summary>
    /// Drawable sprite whose bounds come from AABB. Sprites mounted on it follow its transform
    /// through SpriteMount.
    /// </summary>
    public class SpriteRenderingData : AABB
    {
        public Texture2D Texture;
        public Color SpriteColor;

        private bool _visibility;
        private Rectangle? _sourceRect;
        private Vector2 _normalizedOrigin;
        private Vector2 _origin;
        private float _depth;
        private SpriteEffects _spriteEffect;
        private List<SpriteMount> _mounts;

        public SpriteRenderingData(SpatialItemType spatialType, Texture2D texture, Rectangle? sourceRect, Vector2 position, float rotation, Vector2 normalizedOrigin, Vector2 scale, Color spriteColor, float depth)
            : base(spatialType, position, sourceRect != null ? new Vector2(sourceRect.Value.Width, sourceRect.Value.Height) : new Vector2(texture.Width, texture.Height), rotation, scale)
        {
            _visibility = true;
            Texture = texture;
            _sourceRect = sourceRect;
            // These go through the AABB setters, which only apply to dynamic items. Static sprites
            // keep the values the base constructor already set.
            Position = position;
            Rotation = rotation;
            _normalizedOrigin = normalizedOrigin;
            Scale = scale;
            SpriteColor = spriteColor;
            Depth = depth;
            _spriteEffect = SpriteEffects.None;
            Size = SourceRect != null ? new Vector2(SourceRect.Value.Width, SourceRect.Value.Height) : new Vector2(Texture.Width, Texture.Height);
            _mounts = new List<SpriteMount>(0);

            UpdateOriginFromNormalizedOrigin();
            //Always sync these so that if these parameters are set after mounting things, updates will be applied to them
            UpdateMountedSprites();
        }

        /// <summary>
        /// Specification for which portion of a texture is taken when this sprite is rendered. If none is set, the whole texture is taken
        /// </summary>
        public Rectangle? SourceRect
        {
            get { return _sourceRect; }
            set
            {
                _sourceRect = value;
                // Size, the bounding rect and the origin follow the new rect.
                Size = SourceRect != null ? new Vector2(SourceRect.Value.Width, SourceRect.Value.Height) : new Vector2(Texture.Width, Texture.Height);
                UpdateOriginFromNormalizedOrigin();
            }
        }

        public bool Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                UpdateMountedSprites();
            }
        }

        /// <summary>
        /// Specification for where the sprite's origin is. Values should be between 0 and 1. Ex:
        /// (0, 0) is the upper-left corner of the sprite
        /// (1, 0) is the upper-right corner of the sprite
        /// (0.5, 0) is the center of the upper edge of the sprite
        /// (0.5, 0.5) is the center of the sprite
        /// </summary>
        public Vector2 NormalizedOrigin
        {
            get { return _normalizedOrigin; }
            set
            {
                //Normalized origin is the "construction blueprint"
                _normalizedOrigin = value;
                UpdateOriginFromNormalizedOrigin();
            }
        }

        /// <summary>
        /// Expected pixel location of the sprite's origin
        /// </summary>
        public Vector2 Origin
        {
            get { return _origin; }
        }

        /// <summary>
        /// Depth from 0 to 1. Higher number means sprites show on top of most other sprites
        /// </summary>
        public float Depth
        {
            get { return _depth; }
            set
            {
                _depth = value;
                // Clamped into 0..1, e.g. 1.5 becomes 1 and -0.2 becomes 0.
                _depth = Math.Max(0, Math.Min(1, _depth));
            }
        }

        /// <summary>
        /// Effects applied to the sprite itself when it's being drawn
        /// </summary>
        public SpriteEffects SpriteEffect
        {
            get { return _spriteEffect; }
            set
            {
                _spriteEffect = value;
                UpdateMountedSprites();
            }
        }

        public int MountCount
        {
            get { return _mounts.Count; }
        }

        /// <summary>
        /// The origin and the AABB size follow the new region.
        /// </summary>
        public void SetTextureRegion(TextureRegion textureRegion)
        {
            Texture = textureRegion.Texture;
            SourceRect = textureRegion.SourceRect;
        }

        /// <summary>
        /// Map a sprite to this one's position, rotation and scale
        /// </summary>
        /// <param name="sprite"></param>
        public SpriteMount Mount(SpriteRenderingData sprite)
        {
            SpriteMount newMount = null;

            if (sprite != this)
            {
                //Don't add mounts that would compromise recursion
                SpriteMount reverseMount = sprite.GetMount(this);
                SpriteMount thisMount = this.GetMount(sprite);

                if ((reverseMount == null) && (thisMount == null))
                {
                    newMount = new SpriteMount(sprite, this);
                    _mounts.Add(newMount);
                    // Synced at once, so the mounted sprite takes this sprite's transform without
                    // waiting for the next change.
                    newMount.UpdateSprite();

                    if (OwningIndex != null)
                    {
                        // The mounted sprite joins the index this sprite is already in. Sprites
                        // mounted before indexing are added by OnAddedToSpatialIndex.
                        OwningIndex.AddItem(sprite);
                    }
                }
            }

            return newMount;
        }

        public void Unmount(SpriteRenderingData sprite)
        {
            SpriteMount mount = GetMount(sprite);
            // The sprite must be mounted here; otherwise GetMount returns null and this call
            // throws.
            mount.Unmount();
            _mounts.Remove(mount);
        }

        public SpriteMount GetMount(int index)
        {
            return _mounts[index];
        }

        private SpriteMount GetMount(SpriteRenderingData targetSprite)
        {
            foreach (SpriteMount mount in _mounts)
            {
                if (targetSprite == mount.Sprite)
                {
                    return mount;
                }
            }

            return null;
        }

        private void UpdateOriginFromNormalizedOrigin()
        {
            // E.g. a 64x32 rect with normalized origin (0.5, 0.5) gives an origin of (32, 16).
            // Texture must be non-null when no rect is set.
            _origin = SourceRect != null ? new Vector2(SourceRect.Value.Width * _normalizedOrigin.X, SourceRect.Value.Height * _normalizedOrigin.Y) : new Vector2(Texture.Width * _normalizedOrigin.X, Texture.Height * _normalizedOrigin.Y);
        }

        protected override void OnUpdateBoundingRect()
        {
            UpdateMountedSprites();
        }

        private void UpdateMountedSprites()
        {
            // _mounts is still null while the base constructor runs, since it calls
            // OnUpdateBoundingRect before this class's fields are assigned.
            if (_mounts != null)
            {
                foreach (SpriteMount mount in _mounts)
                {
                    mount.UpdateSprite();
                }
            }
        }

        protected override void OnAddedToSpatialIndex(SpatialIndex spatialIndex)
        {
            base.OnAddedToSpatialIndex(spatialIndex);

            if (_mounts != null)
            {
                foreach (SpriteMount mount in _mounts)
                {
                    // Mounted sprites follow this sprite into and out of spatial indexes.
                    spatialIndex.AddItem(mount.Sprite);
                }
            }
        }

        protected override void OnRemovedFromSpatialIndex(SpatialIndex spatialIndex)
        {
            base.OnRemovedFromSpatialIndex(spatialIndex);

            if (_mounts != null)
            {
                foreach (SpriteMount mount in _mounts)
                {
                    spatialIndex.RemoveItem(mount.Sprite);
                }
            }
        }

        public static SpriteRenderingData Create(SpatialItemType spatialType, TextureRegion textureRegion, Vector2 position, float scale, float depth)
        {
            return Create(spatialType, textureRegion, position, Vector2.One * scale, depth);
        }

        public static SpriteRenderingData Create(SpatialItemType spatialType, TextureRegion textureRegion, Vector2 position, Vector2 scale, float depth)
        {
            // Origin centred, colour white, no rotation.
            return new SpriteRenderingData(spatialType, textureRegion.Texture, textureRegion.SourceRect, position, 0, new Vector2(0.5f, 0.5f), scale, Color.White, depth);
        }

        public static SpriteRenderingData Create(SpatialItemType spatialType, TextureRegion textureRegion, Vector2 position, Vector2 scale, float rotation, float depth)
        {
            return new SpriteRenderingData(spatialType, textureRegion.Texture, textureRegion.SourceRect, position, rotation, new Vector2(0.5f, 0.5f), scale, Color.White, depth);
        }
    }
}
