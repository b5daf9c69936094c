using Microsoft.Xna.Framework;
using Box2D.XNA;
using PrivaLix.Actor;
using PrivaLix.Misc;

namespace PrivaLix.Collision
{
	/// <summary>
	/// Intermediary class for different ways of connecting left and right values of a physics link.
	/// </summary>
	public abstract class PhysicsLinkBox2D : PhysicsLink
	{
		protected Body _box2DBody;
		protected Vector2 _positionOffset;

		/// <summary>
		/// Links without an offset start with a zero offset.
		/// </summary>
		public PhysicsLinkBox2D(Body box2DBody)
		{
			_box2DBody = box2DBody;
			_positionOffset = Vector2.Zero;
		}
		public PhysicsLinkBox2D(PhysicsBodyBox2D box2DBody)
		{
			_box2DBody = box2DBody.GetBox2DBody();
			_positionOffset = Vector2.Zero;
		}
		public PhysicsLinkBox2D(Body box2DBody, Vector2 offset)
		{
			_box2DBody = box2DBody;
			_positionOffset = offset;
		}
		/// <summary>
		/// Constructs a new link to the body of the given physics body, with a position offset.
		/// </summary>
		public PhysicsLinkBox2D(PhysicsBodyBox2D box2DBody, Vector2 offset)
		{
			_box2DBody = box2DBody.GetBox2DBody();
			_positionOffset = offset;
		}

		public Body Body { get { return _box2DBody; } }

		/// <summary>
		/// Stores the actor as the Box2D body's user data, so code that only has a body or fixture
		/// in hand can find the actor it belongs to.
		/// </summary>
		public override void OnLinkedActorChanged(PrivaLix.Actor.Actor linkActor)
		{
			_box2DBody.SetUserData(linkActor);
		}
	}
}
