using System;
using System.Linq;
using PrivaLix.Animation;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PrivaLix.Actor
{
	/// <summary>
	/// BehaviorNode which triggers an Action object on an Actor at a specified time.
	/// </summary>
	public class ActionSequenceNode : BehaviorNode
	{
		/// <summary>
		/// Internal SequenceNode which handles all Action logic.
		/// </summary>
		private SequenceNode<System.Action> _sequenceNode;

        /// <summary>
		/// Constructs a simple SequenceNode.
		/// </summary>
		public ActionSequenceNode()
		{
			_sequenceNode = new SequenceNode<System.Action>();
		}

		/// <summary>
		/// KeyframeSequence that is instantiated at AssetPackage load time from the AssetLink.
		/// </summary>
		[ContentSerializerIgnore]
		public KeyframeSequence<System.Action> KeyframeSequence
		{
			get { return _sequenceNode.KeyframeSequence; }
			set { _sequenceNode.KeyframeSequence = value; }
		}

		/// <summary>
		/// Used to start the sequence node automatically when this node's OnEnter method is called.
		/// Defaults to true.
		/// </summary>
		public bool StartSequenceOnEntry
		{
			get { return _sequenceNode.StartSequenceOnEntry; }
			set { _sequenceNode.StartSequenceOnEntry = value; }
		}

		/// <summary>
		/// Used to stop the sequence automatically when this node's OnLeave method is called. Defaults to true.
		/// </summary>
		public bool StopSequenceOnLeave
		{
			get { return _sequenceNode.StopSequenceOnLeave; }
			set { _sequenceNode.StopSequenceOnLeave = value; }
		}

		/// <summary>
		/// If true, the sequence will be reset during this node's OnEnter method if Keyframe Sequence Asset is set.
		/// </summary>
		public bool ResetSequenceOnEntry
		{
			get { return _sequenceNode.ResetSequenceOnEntry; }
			set { _sequenceNode.ResetSequenceOnEntry = value; }
		}

		/// <summary>
		/// String name that links this node to an asset inside of a package.
		/// </summary>
		public string SequenceAssetLink
		{
			get { return _sequenceNode.SequenceAssetLink; }
			set { _sequenceNode.SequenceAssetLink = value; }
		}

		/// <summary>
		/// Called when this node starts applying to the target actor.
		/// </summary>
		public override void OnEnter(Actor targetActor)
		{
			// Start, stop and reset behavior comes from the inner node's flags, which the
			// properties above set.
			_sequenceNode.OnEnter(targetActor);
		}

		/// <summary>
		/// Called when this node gets removed from an actor's behavior tree.
		/// </summary>
		public override void OnRemoveFromActorList()
		{
			base.OnRemoveFromActorList();
			// Both this node and the inner node get the removal call, and the inner one stops the
			// sequence.
			_sequenceNode.OnRemoveFromActorList();
		}

		/// <summary>
		/// Called every frame that this node is active. ApplyToActor is what gives a node power
		/// in the behavior tree system, so this is where a node will do the bulk of its work.
		/// </summary>
		public override void ApplyToActor(Actor targetActor)
		{
			_sequenceNode.ApplyToActor(targetActor);
		}

		/// <summary>
		/// Called when this node stops applying to the target actor.
		/// </summary>
		public override void OnLeave(Actor targetActor)
		{
			_sequenceNode.OnLeave(targetActor);
		}

		/// <summary>
		/// Instantiates this node's keyframe sequence from the package archive.
		/// </summary>
		public override void InstantiateSequencesFromAssetLinks(Actor owningActor, SequenceUpdater sequenceUpdater, AssetPackage sourcePackage)
		{
			KeyframeDataString data = sourcePackage.GetAsset<KeyframeDataString>(SequenceAssetLink);
			// The owning actor is passed in because the actions are resolved against it when the
			// sequence is created.
			KeyframeSequence = sequenceUpdater.CreateSequence(owningActor, data);
		}

		public override void UnregisterNodesFromUpdater(SequenceUpdater sequenceUpdater)
		{
			_sequenceNode.UnregisterNodesFromUpdater(sequenceUpdater);
		}
	}
}
