using Microsoft.Xna.Framework;
using Box2D.XNA;
using PrivaLix.Actor;
using PrivaLix.Misc;

namespace PrivaLix.Collision
{
	/// <summary>
	/// Attached to a sensor fixture with Box2D to provide logic against a target actor.
	/// </summary>
	public struct PhysicsSensorLink
	{
		/// <summary>
		/// Carries the owning actor and a name, so sensor logic can tell apart several sensors on
		/// one actor.
		/// </summary>
		public PrivaLix.Actor.Actor Owner;
		public string LinkName;

		public PhysicsSensorLink(PrivaLix.Actor.Actor owner, string linkName)
		{
			Owner = owner;
			LinkName = linkName;
		}
	}
}
