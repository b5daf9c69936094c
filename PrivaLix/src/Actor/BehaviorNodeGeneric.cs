/*
 * Behavior nodes that write a value into a named property of an actor. SetPropertyNode binds the
 * property's setter once, when the behavior is set, and ApplyToActor then calls that bound setter
 * with the stored value. The sequence variants pass lifecycle calls on to an inner sequence node.
 * Before each apply, they refresh the value from that node's keyframe sequence.
 */
using System;

using PrivaLix.Animation;
using PrivaLix.Asset;
using PrivaLix.Sprite;

namespace PrivaLix.Actor
{
    public class SetPropertyNode<T> : BehaviorNode
    {
        protected string _targetName;
        protected T _targetValue;

        /// <summary>
        /// OnBehaviorSet binds this to one actor instance, and it is null until then. ApplyToActor
        /// therefore needs OnBehaviorSet to have run first. It writes to the bound actor, not to
        /// the targetActor it is passed.
        /// </summary>
        System.Action<T> _propertySetter;

        public SetPropertyNode()
        {
        }

        public SetPropertyNode(string targetName)
        {
            _targetName = targetName;
        }

        public string TargetName { get { return _targetName; } set { _targetName = value; } }
        public T TargetValue { get { return _targetValue; } set { _targetValue = value; } }

        public override void OnBehaviorSet(Actor targetActor)
        {
            base.OnBehaviorSet(targetActor);

            // naughty delegate hack since I can't set properties generically
            System.Type actorType = targetActor.GetType();
            // _targetName must name a public property on the actor's runtime type. Its public
            // setter must take a parameter that matches T for CreateDelegate to bind it.
            System.Reflection.PropertyInfo targetProperty = actorType.GetProperty(_targetName);
            System.Reflection.MethodInfo propertySetter = targetProperty.GetSetMethod();
            // Because the setter is bound once here, each later apply is a plain delegate call
            // rather than a reflection lookup.
            _propertySetter = (Action<T>)System.Delegate.CreateDelegate(typeof(Action<T>), targetActor, propertySetter);
        }

        public override void ApplyToActor(Actor targetActor)
        {
            _propertySetter(_targetValue);
        }
    }

    public class SetPropertyFromSequenceNode<T> : SetPropertyNode<T>
    {
        /// <summary>
        /// The texture and actor-state subclasses replace this after the constructor has run, so
        /// the keyframe sequence has to be assigned again there.
        /// </summary>
        protected SequenceNode<T> _sequenceNode;

        public SetPropertyFromSequenceNode()
            : base()
        {
            _sequenceNode = new SequenceNode<T>();
        }

        public SetPropertyFromSequenceNode(string targetName, KeyframeSequence<T> keyframeSequence)
            : base(targetName)
        {
            _sequenceNode = new SequenceNode<T>();
            KeyframeSequence = keyframeSequence;
        }

        /// <summary>
        /// These options are stored on the inner node, not here, so they belong to whichever node
        /// is currently assigned.
        /// </summary>
        public KeyframeSequence<T> KeyframeSequence { get { return _sequenceNode.KeyframeSequence; } set { _sequenceNode.KeyframeSequence = value; } }
        public bool StartSequenceOnEntry { get { return _sequenceNode.StartSequenceOnEntry; } set { _sequenceNode.StartSequenceOnEntry = value; } }
        public bool StopSequenceOnLeave { get { return _sequenceNode.StopSequenceOnLeave; } set { _sequenceNode.StopSequenceOnLeave = value; } }
        public bool ResetSequenceOnEntry { get { return _sequenceNode.ResetSequenceOnEntry; } set { _sequenceNode.ResetSequenceOnEntry = value; } }
        public string SequenceAssetLink { get { return _sequenceNode.SequenceAssetLink; } set { _sequenceNode.SequenceAssetLink = value; } }

        public override void OnEnter(Actor targetActor)
        {
            _sequenceNode.OnEnter(targetActor);
        }

        public override void OnLeave(Actor targetActor)
        {
            _sequenceNode.OnLeave(targetActor);
        }

        public override void OnRemoveFromActorList()
        {
            base.OnRemoveFromActorList();

            _sequenceNode.OnRemoveFromActorList();
        }

        /// <summary>
        /// The current keyframe value is copied into TargetValue, and the inherited setter call
        /// writes it. For example, if the sequence currently holds 0.5, the bound property is set
        /// to 0.5.
        /// </summary>
        public override void ApplyToActor(Actor targetActor)
        {
            // Update Target Value to be the most recent
            TargetValue = _sequenceNode.KeyframeSequence.GetCurrentValue();

            // Call set function on target actor
            base.ApplyToActor(targetActor);
        }

        public override void InstantiateSequencesFromAssetLinks(Actor owningActor, SequenceUpdater sequenceUpdater, AssetPackage sourcePackage)
        {
            _sequenceNode.InstantiateSequencesFromAssetLinks(owningActor, sequenceUpdater, sourcePackage);
        }

        public override void UnregisterNodesFromUpdater(SequenceUpdater sequenceUpdater)
        {
            _sequenceNode.UnregisterNodesFromUpdater(sequenceUpdater);
        }
    }

    public class SetPropertyFromTextureSequenceNode : SetPropertyFromSequenceNode<TextureRegion>
    {
        public SetPropertyFromTextureSequenceNode()
            : base()
        {
            // The parameterless base constructor set no sequence, so nothing needs to carry over
            // to the new node.
            _sequenceNode = new TextureSequenceNode();
        }

        public SetPropertyFromTextureSequenceNode(string targetName, KeyframeSequence<TextureRegion> keyframeSequence)
            : base(targetName, keyframeSequence)
        {
            // The base constructor stored keyframeSequence on the node it created. That node is
            // dropped here, so the sequence is assigned again on the replacement.
            _sequenceNode = new TextureSequenceNode();
            KeyframeSequence = keyframeSequence;
        }
    }

    public class SetPropertyFromActorStateSequenceNode : SetPropertyFromSequenceNode<ActorState>
    {
        public SetPropertyFromActorStateSequenceNode()
            : base()
        {
            _sequenceNode = new ActorStateSequenceNode();
        }

        public SetPropertyFromActorStateSequenceNode(string targetName, KeyframeSequence<ActorState> keyframeSequence)
            : base(targetName, keyframeSequence)
        {
            // The same re-assignment is needed here, because the base constructor's node is
            // replaced.
            _sequenceNode = new ActorStateSequenceNode();
            KeyframeSequence = keyframeSequence;
        }
    }
}
