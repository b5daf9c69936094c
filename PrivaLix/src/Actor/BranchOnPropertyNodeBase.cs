using System;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace PrivaLix.Actor
{
	/// <summary>
	/// The base class for all branch nodes that route behavior into different child nodes based on matching
	/// a value to a property.
	/// </summary>
	public abstract class BranchOnPropertyNodeBase<T> : BehaviorNode
	{
		/// <summary>
		/// The name of the property this node should look at in determining branch paths.
		/// </summary>
		protected string _propertyName;
		public string PropertyName { get { return _propertyName; } set { _propertyName = value; } }

		/// <summary>
		/// Stores the child chosen last frame to prevent unecessary calls to OnLeave() and OnEnter().
		/// </summary>
		protected BehaviorNode _lastChosenNode;

		/// <summary>
		/// Delegate which looks up the target property's value.
		/// </summary>
		private Func<T> _propertyGetter;
		
		/// <summary>
		/// Chooses a branch path based on the provided match value.
		/// </summary>
		protected abstract BehaviorNode ChooseTargetNode(T matchValue);


		/// <summary>
		/// Clears the remembered child, so the next ApplyToActor enters whichever child it picks.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			_lastChosenNode = null;
		}

		public override void OnEnter(Actor targetActor)
		{
			base.OnEnter(targetActor);

			// Re-entering resumes the last chosen child, so a branch left and entered again keeps
			// its previous path.
			if(_lastChosenNode != null)
			{
				_lastChosenNode.OnEnter(targetActor);
			}
		}

		public override void OnLeave(Actor targetActor)
		{
			base.OnLeave(targetActor);

			if(_lastChosenNode != null)
			{
				_lastChosenNode.OnLeave(targetActor);
			}
		}

		/// <summary>
		/// Retrieves the last chosen node.
		/// </summary>
		public BehaviorNode GetLastChosenNode()
		{
			return _lastChosenNode;
		}

		/// <summary>
		/// Called when this node's behavior is set on the target actor.
		/// </summary>
		public override void OnBehaviorSet(Actor targetActor)
		{
			// The property must be a public instance property with a getter whose type is exactly
			// T; otherwise the lookup or the delegate creation throws here.
			base.OnBehaviorSet(targetActor);

			// Get a cached reference to the property getter to avoid reflections overhead next frame
			PropertyInfo propertyInfo = targetActor.GetType().GetProperty(_propertyName);
			MethodInfo getMethod = propertyInfo.GetGetMethod();
			// The delegate is bound to this actor, so the node reads that actor's property until
			// the behavior is set again.
			_propertyGetter = (Func<T>)Delegate.CreateDelegate(typeof(Func<T>), targetActor, getMethod);
		}

		/// <summary>
		/// Called every frame that this node is active. ApplyToActor is what gives a node power
		/// in the behavior tree system, so this is where a node will do the bulk of its work.
		/// </summary>
		public override void ApplyToActor(Actor targetActor)
		{
			T matchValue = _propertyGetter();
			BehaviorNode chosenNode = ChooseTargetNode(matchValue);

			// Leave and enter fire only when the choice changes, the old child leaving before the
			// new one enters; a null choice simply leaves the old one.
			if(chosenNode != _lastChosenNode)
			{
				if(_lastChosenNode != null)
				{
					_lastChosenNode.OnLeave(targetActor);
				}
				
				if(chosenNode != null)
				{
					chosenNode.OnEnter(targetActor);
				}
			}

			_lastChosenNode = chosenNode;

			if(chosenNode != null)
			{
				// The chosen child is applied every frame it stays selected, including the frame
				// it is entered.
				chosenNode.ApplyToActor(targetActor);
			}
		}
	}
}
