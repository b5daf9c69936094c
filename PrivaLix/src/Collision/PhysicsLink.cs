using Microsoft.Xna.Framework;
using PrivaLix.Actor;
using PrivaLix.Misc;

namespace PrivaLix.Collision
{
	/// <summary>
	/// Used within the physics engine to connect a physics body to a given actor.
	/// </summary>
	public abstract class PhysicsLink 
	{
		protected PrivaLix.Actor.Actor _linkedActor;

		public PrivaLix.Actor.Actor LinkedActor { get { return _linkedActor; } }
		/// <summary>
		/// Links both ways, setting the actor's PhysicsLink as well as this link's actor, then lets
		/// subclasses react; a null actor throws at once.
		/// </summary>
		public void SetLinkedActor(PrivaLix.Actor.Actor linkActor)
		{
			linkActor.PhysicsLink = this;
			_linkedActor = linkActor;
			OnLinkedActorChanged(_linkedActor);
		}

		/// <summary>
		/// Called to copy state across the link in the direction the subclass defines.
		/// </summary>
		public abstract void Update();
		public abstract void OnLinkedActorChanged(PrivaLix.Actor.Actor linkActor);
	}
}
