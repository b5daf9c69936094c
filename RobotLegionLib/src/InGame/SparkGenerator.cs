/*
 * Keeps a fixed set of 256 spark sprites built by Initialize, which must run before any other
 * call, and moves each between a pending list and a live list. FireSparks takes sparks from the
 * head of the pending list and gives each a randomized lifetime, direction, speed and scale.
 * Update advances the live sparks and returns those whose lifetime has run out to the pending
 * list, so no more than 256 sparks can be alive at once.
 */
using System;
using System.Collections.Generic;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame
{
    public class SparkGenerator
    {
        private const int RAND_SEED = 2048;
        private const int SPARK_SPRITE_COUNT = 256;
        private const int DEAD_SPARK_COUNT = 256;
        private const float BASE_LIFETIME = 0.25f;
        private const float LIFETIME_VARIATION = 0.125f;
        private const float DIRECTION_VARIATION = (float)Math.PI / 4;
        private const float SPEED_VARIATION = 100;
        private const float BASE_SCALE = 0.7f;
        private const float SCALE_VARIATION = 0.3f;

        private List<SparkInfo> _pendingSparks;
        private List<SparkInfo> _liveSparks;
        private List<SparkInfo> _deadSparksThisFrame;

        public SparkGenerator()
        {
        }

        public void Initialize(string sparkTextureName)
        {
            TextureRegion sparkTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(sparkTextureName);

            _pendingSparks = new List<SparkInfo>(SPARK_SPRITE_COUNT);
            _liveSparks = new List<SparkInfo>(SPARK_SPRITE_COUNT);
            _deadSparksThisFrame = new List<SparkInfo>(DEAD_SPARK_COUNT);

            for (int i = 0; i < SPARK_SPRITE_COUNT; i++)
            {
                SpriteRenderingData initSparkSprite = new SpriteRenderingData(SpatialItemType.Dynamic,
                    sparkTexture.Texture, sparkTexture.SourceRect,
                    Vector2.Zero, 0.0f, new Vector2(0.5f, 0.5f), Vector2.One, Color.White, 0.15f);
                _pendingSparks.Add(new SparkInfo(initSparkSprite));
            }
        }

        public void Cleanup()
        {
            foreach (SparkInfo live in _liveSparks)
                live.Deactivate();
            foreach (SparkInfo pending in _pendingSparks)
                pending.Deactivate();
        }

        /// <summary>
        /// Fires at most as many sparks as are pending; requests beyond that are dropped.
        /// </summary>
        public void FireSparks(int count, Vector2 position, Vector2 direction, float baseSpeed)
        {
            for (int i = 0; i < count && _pendingSparks.Count > 0; i++)
            {
                SparkInfo activateSpark = _pendingSparks[0];
                _liveSparks.Add(activateSpark);

                // A zero direction would give Normalize invalid components, so it falls back to
                // UnitX.
                if (direction == Vector2.Zero)
                    direction = Vector2.UnitX;

                Vector2 actualDir = direction;
                actualDir.Normalize();
                // (NextDouble − 0.5) lies in [−0.5, 0.5), so the angle offset stays within ±π/8,
                // the lifetime within 0.25 ± 0.0625 s, the speed within baseSpeed ± 50 and the
                // scale between 0.55 and 0.85.
                float dirOffset = ((float)RobotGlobals.RNG.NextDouble() - 0.5f) * DIRECTION_VARIATION;
                // The direction becomes an angle and gets the offset, and UnitX is rotated by that
                // angle to rebuild a unit vector.
                actualDir = MathUtil.RotateVector2(Vector2.UnitX, MathUtil.Vector2ToRadians(actualDir) + dirOffset);

                activateSpark.Activate(BASE_LIFETIME + ((float)RobotGlobals.RNG.NextDouble() - 0.5f) * LIFETIME_VARIATION, position,
                    actualDir * (baseSpeed + ((float)RobotGlobals.RNG.NextDouble() - 0.5f) * SPEED_VARIATION),
                    BASE_SCALE + ((float)RobotGlobals.RNG.NextDouble() - 0.5f) * SCALE_VARIATION);

                _pendingSparks.Remove(activateSpark);
            }
        }

        public void Update(float deltaSeconds)
        {
            _deadSparksThisFrame.Clear();

            // Dead sparks are gathered first and moved afterwards, because removing from
            // _liveSparks inside its own foreach would break the enumeration.
            foreach (SparkInfo live in _liveSparks)
            {
                live.Update(deltaSeconds);

                if (live.Lifetime <= 0.0f)
                    _deadSparksThisFrame.Add(live);
            }

            foreach (SparkInfo dead in _deadSparksThisFrame)
            {
                dead.Deactivate();
                _liveSparks.Remove(dead);
                _pendingSparks.Add(dead);
            }
            _deadSparksThisFrame.Clear();
        }
    }
}
