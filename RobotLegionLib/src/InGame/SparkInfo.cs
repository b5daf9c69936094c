/*
 * Moves one additively blended spark sprite and fades it out. Activate registers the sprite with
 * the engine's additive sprite index and sets its pose, Update moves it each frame and counts
 * Lifetime down, and Deactivate removes it from that index, so every Activate needs a matching
 * Deactivate.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PrivaLix.Misc;
using PrivaLix.Sprite;
using PrivaLix.Spatial;
using PrivaLix.Asset;
using PrivaLix;
using PrivaLix.Actor;
#endregion

namespace RobotLegionLib.InGame
{
	/// <summary>
	/// Holds the state of a single spark that moves and fades out
	/// </summary>
	internal class SparkInfo
	{
		public float Lifetime;
		public Vector2 Velocity;
		public SpriteRenderingData Sprite;

		/// <summary>
		/// Alpha falls linearly from 1 to 0 over the last 0.25 seconds of life; for example,
		/// Lifetime 0.1 gives 0.1 / 0.25 = 0.4.
		/// </summary>
		private const float FADE_OUT_TIME = 0.25f;

		public SparkInfo(SpriteRenderingData sprite)
		{
			Lifetime = 0.0f;
			Sprite = sprite;
		}

		public void Activate(float lifetime, Vector2 position, Vector2 velocity, float scale)
		{
			Lifetime = lifetime;
			BriririoEngineComponent.Instance.AdditiveSpriteIndex.AddItem(Sprite);
			Sprite.Position = position;
			// The sprite is rotated to point along its direction of travel.
			Sprite.Rotation = velocity.Vector2ToRadians();
			Sprite.Scale = Vector2.One * scale;
			Sprite.SpriteColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			Velocity = velocity;
		}

		public void Deactivate()
		{
			BriririoEngineComponent.Instance.AdditiveSpriteIndex.RemoveItem(Sprite);
		}

		public void Update(float deltaSeconds)
		{
			Sprite.Position = Sprite.Position + (Velocity * deltaSeconds);
			Lifetime -= deltaSeconds;
			if (Lifetime < FADE_OUT_TIME)
			{
				Sprite.SpriteColor = new Color(1.0f, 1.0f, 1.0f, 1.0f) * MathHelper.Clamp(Lifetime / FADE_OUT_TIME, 0, 1.0f);
			}
			// Lifetime is clamped so that it rests at exactly zero once the spark has run out, and
			// never goes negative.
			if (Lifetime < 0.0f)
			{
				Lifetime = 0;
			}
		}
	}
}
