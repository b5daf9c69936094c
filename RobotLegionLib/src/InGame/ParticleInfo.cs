/*
 * One pooled particle: Activate puts its sprite into the target index with a lifetime and
 * position, Update counts the lifetime down and fades the colour over the last FadeOutTime
 * seconds, and Deactivate takes the sprite back out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Sprite;
using PrivaLix.Spatial;

namespace RobotLegionLib.InGame
{
    public class ParticleInfo
    {
        public float FadeOutTime;
        public float Lifetime;
        public SpriteRenderingData Sprite;
        public Color BaseColor;
        public SpatialIndex TargetSpriteIndex;

        public ParticleInfo(SpriteRenderingData sprite, SpatialIndex targetSpatialIndex)
        {
            TargetSpriteIndex = targetSpatialIndex;
            FadeOutTime = 0.25f;
            Lifetime = 0.0f;
            Sprite = sprite;
            BaseColor = Color.White;
        }

        /// <summary>
        /// The sprite colour is copied from BaseColor here, so BaseColor has to be set before
        /// calling.
        /// </summary>
        public void Activate(float lifetime, Vector2 position)
        {
            Lifetime = lifetime;
            TargetSpriteIndex.AddItemUnsafe(Sprite);
            Sprite.Position = position;
            Sprite.SpriteColor = BaseColor;
        }

        public void Deactivate()
        {
            TargetSpriteIndex.RemoveItem(Sprite);
        }

        public virtual void Update(float deltaSeconds)
        {
            Lifetime -= deltaSeconds;

            if (Lifetime < FadeOutTime)
            {
                // XNA's Color times float scales all four channels, alpha included. Example with
                // FadeOutTime 0.5: lifetime 0.25 gives factor 0.5, so white becomes half-bright
                // and half-transparent.
                Sprite.SpriteColor = BaseColor * MathHelper.Clamp(Lifetime / FadeOutTime, 0.0f, 1.0f);
            }

            if (Lifetime < 0.0f)
            {
                Lifetime = 0.0f;
            }
        }
    }
}
