using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using PrivaLix.Sprite;
using PrivaLix.Actor;

namespace PrivaLix.Actor
{
    /// <summary>
    /// SpriteActor
    /// 
    /// Interface for sprite based actors
    /// </summary>
    public class SpriteActor : Actor
    {
        SpriteRenderingData _spriteData;

        Vector2 _scale;

        bool _visibility;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public SpriteActor(string name) : base(name)
        {
            // Sprite data starts null; setters that write to it, including position, need
            // SetSpriteData called first.
            _spriteData = null;
            _scale = Vector2.One;
            _visibility = true;
        }

        /// <summary>
        /// Sprite rendering data.
        /// </summary>
        public SpriteRenderingData SpriteData { get { return _spriteData; } }

        /// <summary>
        /// Sprite effect state
        /// </summary>
        public SpriteEffects SpriteEffect
        {
            get { return _spriteData.SpriteEffect; }
            set { _spriteData.SpriteEffect = value; }
        }

        /// <summary>
        /// Texture region assigned to sprite data.
        /// </summary>
        public TextureRegion TextureRegion { set { _spriteData.SetTextureRegion(value); } }

        /// <summary>
        /// Sprite scale
        /// </summary>
        public Vector2 Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                // Scale and visibility are kept here as well, so the getters work even without
                // sprite data.
                OnSetScale(Scale);
            }
        }

        /// <summary>
        /// Overlay color to tint the sprite rendering
        /// </summary>
        public Color Color { set { _spriteData.SpriteColor = value; } }

        /// <summary>
        /// Visibility of the sprite rendering data
        /// </summary>
        public bool Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnSetVisibility(value);
            }
        }

        /// <summary>
        /// Sets the sprite data to a new object.
        /// </summary>
        /// <param name="spriteData"></param>
        public virtual void SetSpriteData(SpriteRenderingData spriteData)
        {
            _spriteData = spriteData;
        }

        /// <summary>
        /// OnSetPosition sets the position for the actor.
        /// Derived classes should define what needs to happen to translate the position to their systems
        /// </summary>
        /// <param name="position"></param>
        protected override void OnSetPosition(Vector2 position)
        {
            _spriteData.Position = position;
        }

        /// <summary>
        /// OnSetScale sets the scale for the actor.
        /// Derived classes should define what needs to happen to translate the scale to their systems.
        /// </summary>
        /// <param name="scale"></param>
        protected virtual void OnSetScale(Vector2 scale)
        {
            _spriteData.Scale = scale;
        }

        /// <summary>
        /// OnSetVisibility sets the visibiliyt for the actor.
        /// Derived classes should define what needs to happen to translate the visibility to their systems
        /// (i.e. rendering or physics settings)
        /// </summary>
        /// <param name="visibility"></param>
        protected virtual void OnSetVisibility(bool visibility)
        {
            _spriteData.Visibility = visibility;
        }

        /// <summary>
        /// Physics takes its rotation from the sprite data, so sprite data must be set before
        /// physics reads it.
        /// </summary>
        public override float GetPhysicsLinkRotation()
        {
            return SpriteData.Rotation;
        }
    }
}
