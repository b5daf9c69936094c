/*
 * Converts between physics and world coordinates with a fixed per-axis scale: one physics unit is
 * 30 world units, and Y is flipped. WorldToPhysicsScale is computed from PhysicsToWorldScale, so
 * the two must stay declared in this order.
 */
using System;
using Microsoft.Xna.Framework;

namespace PrivaLix.Collision
{
	public class PhysicsToWorld
	{
		private static Vector2 PhysicsToWorldScale = new Vector2(30.0f, -30.0f);
		private static Vector2 WorldToPhysicsScale = new Vector2(1.0f / PhysicsToWorldScale.X, 1.0f / PhysicsToWorldScale.Y);

		public static Vector2 ConvertToWorld(Vector2 physicsCoordinate)
		{
			return physicsCoordinate * PhysicsToWorldScale;
		}

		public static Vector2 ConvertToPhysics(Vector2 worldCoordinate)
		{
			return worldCoordinate * WorldToPhysicsScale;
		}

		/// <summary>
		/// For sizes the signs are dropped, so Y is not flipped: (60, 30) gives (2, 1), where
		/// ConvertToPhysics gives (2, -1).
		/// </summary>
		public static Vector2 ConvertToPhysicsAbsolute(Vector2 worldScale)
		{
			return worldScale * new Vector2(Math.Abs(WorldToPhysicsScale.X), Math.Abs(WorldToPhysicsScale.Y));
		}
	}
}
