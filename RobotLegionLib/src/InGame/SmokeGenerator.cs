/*
 * Smoke particles for explosions. ReleaseSmoke draws up to four particles from the base generator
 * and activates each with a random lifetime, outward velocity and scale. Each SmokeInfo then moves
 * by its own velocity after the base particle update, with FadeOutTime set to 1.25 s. The
 * ExplosionSmokeEnabled graphic option turns all of it off.
 */
using System;
using Microsoft.Xna.Framework;
using PrivaLix;
using PrivaLix.Misc;
using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;

namespace RobotLegionLib.InGame
{
	public class SmokeInfo : ParticleInfo
	{
		const float FADE_OUT_TIME = 1.25f;

		public Vector2 Velocity;

		public SmokeInfo(SpriteRenderingData sprite, SpatialIndex targetSpatialIndex)
			: base(sprite, targetSpatialIndex)
		{
			this.FadeOutTime = FADE_OUT_TIME;
		}

		public void Activate(float lifetime, Vector2 position, Vector2 velocity, float scale)
		{
			base.Activate(lifetime, position);
			// Adding a full random turn to the heading makes the final rotation effectively
			// random.
			this.Sprite.Rotation = velocity.Vector2ToRadians() + ((float)ItanoGlobals.RNG.NextDouble() * MathHelper.TwoPi);
			this.Sprite.Scale = Vector2.One * scale;

			this.Velocity = velocity;
		}

		public override void Update(float deltaSeconds)
		{
			base.Update(deltaSeconds);

			SpriteRenderingData itemData = this.Sprite;
			// Moves by a constant velocity with no damping, so the speed set in Activate holds for
			// the whole lifetime.
			itemData.Position += this.Velocity * deltaSeconds;
		}
	}

	public class SmokeGenerator : ParticleGenerator<SmokeInfo>
	{
		const float BASE_LIFETIME		= 1.50f;
		const float LIFETIME_VARIATION	= 0.25f;
		const float DIRECTION_VARIATION	= 0.25f * (float)Math.PI;

		const float BASE_SPEED = 40.0f;
		const float SPEED_VARIATION = 80.0f;

		const float BASE_SCALE = 0.70f;
		const float SCALE_VARIATION = 0.30f;

		public SmokeGenerator() : base()
		{
		}

		protected override SpatialIndex GetTargetSpatialIndex()
		{
			return BriririoEngineComponent.Instance.SpriteIndex;
		}

		protected override float GetParticleDepth()
		{
			return 0.25f;
		}

		protected override SmokeInfo InstantiateParticle(SpriteRenderingData sprite, SpatialIndex targetSpatialIndex)
		{
			return new SmokeInfo(sprite, targetSpatialIndex);
		}

		public void ReleaseSmoke(Vector2 position)
		{
            if (ItanoGlobals.GraphicOptions.ExplosionSmokeEnabled)
            {
                const int NUM_SMOKE_PIECES = 4;
                for (int smokeCount = 0; smokeCount < NUM_SMOKE_PIECES; smokeCount++)
                {
                    SmokeInfo smoke = this.GetNextParticle();
                    // A null means no free particle, so the burst stops early with fewer than four
                    // pieces.
                    if (smoke == null)
                    {
                        break;
                    }

                    // A unit vector at a random angle gives each piece its own direction.
                    Vector2 velocity = MathUtil.RotateVector2(Vector2.UnitX, (float)ItanoGlobals.RNG.NextDouble() * MathHelper.TwoPi);
                    // Lifetime is 1.5 ± 0.125 s, speed 40 ± 40 (so 0 to 80), and scale 0.7 ± 0.15.
                    smoke.Activate(
                            BASE_LIFETIME + ((float)ItanoGlobals.RNG.NextDouble() - 0.5f) * LIFETIME_VARIATION,
                            position,
                            velocity * (BASE_SPEED + ((float)ItanoGlobals.RNG.NextDouble() - 0.5f) * SPEED_VARIATION),
                            BASE_SCALE + ((float)ItanoGlobals.RNG.NextDouble() - 0.5f) * SCALE_VARIATION
                        );
                }
            }
		}
	}
}
