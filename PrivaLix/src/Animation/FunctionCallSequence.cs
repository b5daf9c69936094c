/*
 * Plays a timeline of method calls on an actor. Keyframes hold method names, which are resolved
 * into Action delegates bound to that actor. Each Tick runs the current keyframe's delegate once
 * it differs from the last one run. The name lookup happens at construction and again in
 * SetKeyframeData.
 */
using System;
using System.Reflection;
using PrivaLix.Actor;
using System.Collections.Generic;

namespace PrivaLix.Animation
{
	// FunctionCallSequence is a very special sequence, as actions from keyframes get set as the current value
	public class FunctionCallSequence : KeyframeSequence<Action>
	{
		private Actor.Actor _targetActor;
		private Action _lastCalledAction;

		public FunctionCallSequence(Actor.Actor targetActor, KeyframeDataString keyframeData)
		  : base(LookupActions(targetActor, keyframeData))
		{
			_targetActor = targetActor;
			_lastCalledAction = null;
		}

		public bool IsValid { get { return _targetActor != null; } }

		public override void Tick(float deltaSeconds)
		{
			Tick(deltaSeconds, null);

			// Execute function call if necessary
			Action currentValue = GetCurrentValue();
			// Delegates compare equal by target and method, so a run of keyframes naming the same
			// method calls it only once. A null keyframe between them resets the check, and the
			// method then runs again.
			if (_lastCalledAction != currentValue)
			{
				if (currentValue != null)
				{
					currentValue();
				}
				_lastCalledAction = currentValue;
			}
		}

		public void SetKeyframeData(KeyframeDataString keyframeData)
		{
			SetKeyframeData(LookupActions(_targetActor, keyframeData));
		}

		private static KeyframeDataAction LookupActions(Actor.Actor targetActor, KeyframeDataString keyframeData)
		{
			if (keyframeData != null && targetActor != null)
			{
				// Only instance methods are found, public or not. The method must take no
				// arguments and return void, or CreateDelegate throws.
				BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

				List<Keyframe<Action>> keyframes = new List<Keyframe<Action>>(keyframeData.Count);
				for (int i = 0; i < keyframeData.Count; i++)
				{
					MethodInfo method = targetActor.GetType().GetMethod(keyframeData.GetKeyframe(i).Value, flags);
					// A name with no matching method yields a null action, so that keyframe keeps
					// its time but calls nothing.
					Action actionDelegate = method != null ? (Action)Delegate.CreateDelegate(typeof(Action), targetActor, method) : null;
					keyframes.Add(new Keyframe<Action>(keyframeData.GetKeyframe(i).Seconds, actionDelegate));
				}

				KeyframeDataAction keyframeDataAction = new KeyframeDataAction(keyframes);
				keyframeDataAction.LoopType = keyframeData.LoopType;
				return keyframeDataAction;
			}
			// With no data or no actor the base receives null data; IsValid reports false when the
			// actor is null.
			return null;
		}
	}

}
