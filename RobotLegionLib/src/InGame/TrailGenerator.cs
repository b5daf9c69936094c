/*
 * Trail particles, as spawned by missiles. TrailInfo lengthens the fade to the last 0.5 s, and
 * TrailGenerator keeps 2048 of them drawn into the normal sprite index at depth 0.9, each living
 * 0.6 s. Both SpawnTrail overloads take a free particle, set either rotation or scale, depth and
 * grey brightness, and activate it. When all particles are in use, the request is dropped.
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
    public class TrailInfo : ParticleInfo
    {
        /// <summary>
        /// With the 0.6 s base lifetime, a trail stays at full colour for 0.1 s and then fades over
        /// 0.5 s.
        /// </summary>
        const float FADE_OUT_TIME = 0.5f;

        public TrailInfo(SpriteRenderingData sprite, SpatialIndex targetSpatialIndex) : base(sprite, targetSpatialIndex)
        {
            FadeOutTime = FADE_OUT_TIME;
        }
    }

    public class TrailGenerator : ParticleGenerator<TrailInfo>
    {
        private const float BASE_LIFETIME = 0.6f;
        public string AssetBaseName;
        
        public TrailGenerator(string assetBaseName)
        {
            AssetBaseName = assetBaseName;
        }

        protected override TrailInfo InstantiateParticle(SpriteRenderingData sprite, SpatialIndex targetSpatialIndex)
        {
            return new TrailInfo(sprite, targetSpatialIndex);
        }

        protected override int InitialParticleCount()
        {
            return 2048;
        }

        protected override float GetParticleDepth()
        {
            return 0.9f;
        }

        protected override SpatialIndex GetTargetSpatialIndex()
        {
            return BriririoEngineComponent.Instance.SpriteIndex;
        }

        /// <summary>
        /// Sets only rotation and colour; scale and depth keep whatever this pooled sprite last
        /// had.
        /// </summary>
        public void SpawnTrail(Vector2 position, float rotation)
        {
            TrailInfo particleInfo = GetNextParticle();
            if (particleInfo != null)
            {
                particleInfo.Sprite.Rotation = rotation;
                particleInfo.BaseColor = new Color(1.0f, 1.0f, 1.0f);
                particleInfo.Activate(BASE_LIFETIME, position);
            }
        }

        /// <summary>
        /// Brightness scales RGB equally, so 0.6 gives a grey trail and 1.0 white. Rotation keeps
        /// its last value.
        /// </summary>
        public void SpawnTrail(Vector2 position, Vector2 scale, float renderingDepth, float colorBrightness)
        {
            TrailInfo particleInfo = GetNextParticle();
            if (particleInfo != null)
            {
                particleInfo.Sprite.Scale = scale;
                particleInfo.Sprite.Depth = renderingDepth;
                particleInfo.BaseColor = new Color(colorBrightness, colorBrightness, colorBrightness);
                particleInfo.Activate(BASE_LIFETIME, position);
            }
        }
    }
}
