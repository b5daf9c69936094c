/*
 * Places a child sprite at a position given in the parent sprite's local space. Each change to
 * Position, Rotation or Visibility recomputes the child's world position, rotation, flip effect
 * and visibility from the parent's current values. Changes to the parent itself reach the child
 * only when UpdateSprite is called again.
 */
using System;
using PrivaLix.Animation;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrivaLix.Sprite
{
    public class SpriteMount
    {
        private SpriteRenderingData _sprite;
        private SpriteRenderingData _parent;

        private Vector2 _position;
        private float _rotation;
        private bool _visibility;

        public SpriteMount(SpriteRenderingData spriteData, SpriteRenderingData parentData)
        {
            _sprite = spriteData;
            _parent = parentData;
            _visibility = true;
        }

        public SpriteRenderingData Sprite
        {
            get { return _sprite; }
        }

        public SpriteRenderingData ParentSprite
        {
            get { return _parent; }
        }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; UpdateSprite(); }
        }

        public float Rotation
        {
            get { return _rotation; }
            set { _rotation = value; UpdateSprite(); }
        }

        public bool Visibility
        {
            get { return _visibility; }
            set { _visibility = value; UpdateSprite(); }
        }

        public void Unmount()
        {
            // ParentSprite reads null afterwards, while the child sprite and the local values stay
            // as they were.
            _parent = null;
        }

        public void UpdateSprite()
        {
            // An unmounted sprite no longer follows a parent; the local values are only kept.
            if (_parent == null)
                return;

            // Rotates the local offset by the parent's rotation, then scales and mirrors it.
            // Example: a parent at (100,50) with rotation π/2 and scale 2, and a local position
            // (10,0): the offset rotates to (0,10) and scales to (0,20), so the child ends at
            // (100,70).
            Vector2 offset = new Vector2(
                (float)Math.Cos(_parent.Rotation) * _position.X - (float)Math.Sin(_parent.Rotation) * _position.Y,
                (float)Math.Sin(_parent.Rotation) * _position.X + (float)Math.Cos(_parent.Rotation) * _position.Y);
            offset *= _parent.Scale;
            // A flipped parent mirrors the offset on that axis, so mounted pieces stay on the
            // matching side.
            offset *= new Vector2(((_parent.SpriteEffect & SpriteEffects.FlipHorizontally) == SpriteEffects.FlipHorizontally) ? -1f : 1f,
                ((_parent.SpriteEffect & SpriteEffects.FlipVertically) == SpriteEffects.FlipVertically) ? -1f : 1f);
            _sprite.Position = _parent.Position + offset;
            // The child's rotation is added to the parent's, and the parent's flip effect replaces
            // the child's own.
            _sprite.Rotation = _parent.Rotation + Rotation;
            _sprite.SpriteEffect = _parent.SpriteEffect;
            // The child is hidden if either the mount or the parent is hidden.
            _sprite.Visibility = _visibility && _parent.Visibility;
        }
    }

}
