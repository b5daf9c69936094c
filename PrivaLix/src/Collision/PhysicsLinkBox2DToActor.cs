/*
 * Copies a Box2D body's position into its linked actor on each Update, so the actor follows the
 * body.
 */
using Microsoft.Xna.Framework;
using Box2D.XNA;
using PrivaLix.Actor;
using PrivaLix.Misc;

namespace PrivaLix.Collision
{
	/// <summary>
	/// Syncs a physics body to an actor.
	/// </summary>
	public class PhysicsLinkBox2DToActor : PhysicsLinkBox2D
	{
		public PhysicsLinkBox2DToActor(Body box2DBody) : base(box2DBody) { }
		public PhysicsLinkBox2DToActor(PhysicsBodyBox2D box2DBody) : base(box2DBody) { }
		public PhysicsLinkBox2DToActor(Body box2DBody, Vector2 offset) : base(box2DBody, offset) { }
		public PhysicsLinkBox2DToActor(PhysicsBodyBox2D box2DBody, Vector2 offset) : base(box2DBody, offset) { }

		public override void Update()
		{
			// Needs SetLinkedActor first. The offset is added in world units without rotation, and
			// the body's angle is never copied.
			_linkedActor.Position = PhysicsToWorld.ConvertToWorld(_box2DBody.Position) + _positionOffset;
		}
	}
}
