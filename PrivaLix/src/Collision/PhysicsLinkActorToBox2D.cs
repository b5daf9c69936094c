/*
 * Pushes the linked actor's pose into a Box2D body on each Update. The offset is rotated by the
 * actor's link rotation, added to the actor's position and converted to physics units.
 */
using Microsoft.Xna.Framework;
using Box2D.XNA;
using PrivaLix.Actor;
using PrivaLix.Misc;

namespace PrivaLix.Collision
{
	/// <summary>
	/// Syncs an actor to a physics body.
	/// </summary>
	public class PhysicsLinkActorToBox2D : PhysicsLinkBox2D
	{
		public PhysicsLinkActorToBox2D(Body box2DBody) : base(box2DBody) { }
		public PhysicsLinkActorToBox2D(PhysicsBodyBox2D box2DBody) : base(box2DBody) { }
		public PhysicsLinkActorToBox2D(Body box2DBody, Vector2 offset) : base(box2DBody, offset) { }
		public PhysicsLinkActorToBox2D(PhysicsBodyBox2D box2DBody, Vector2 offset) : base(box2DBody, offset) { }

		public override void Update()
		{
			// The body's angle is set to the negated link rotation.
			_box2DBody.SetTransformIgnoreContacts(PhysicsToWorld.ConvertToPhysics(_linkedActor.Position + _positionOffset.RotateVector2(_linkedActor.GetPhysicsLinkRotation())), -_linkedActor.GetPhysicsLinkRotation());
			// Wakes the body each frame, since the engine builds its world with sleeping allowed.
			_box2DBody.SetAwake(true);
		}
	}
}
