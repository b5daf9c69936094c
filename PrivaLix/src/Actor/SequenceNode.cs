using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using PrivaLix.Animation;
using PrivaLix.Asset;

namespace PrivaLix.Actor
{
	/// <summary>
	/// Behavior node that starts, stops and resets a keyframe sequence of type T as the node
	/// becomes active and inactive; the sequence is created from SequenceAssetLink when the asset
	/// package loads.
	/// </summary>
	public class SequenceNode<T> : BehaviorNode
	{
		/// <summary>
		/// KeyframeSequence that is instantiated at AssetPackage load time from the AssetLink.
		/// </summary>
		protected KeyframeSequence<T> _keyframeSequence;

		/// <summary>
		/// Used to start the sequence node automatically when this node's OnEnter method is called.
		/// Defaults to true.
		/// </summary>
		protected bool _startSequenceOnEntry;

		/// <summary>
		/// Used to stop the sequence automatically when this node's OnLeave method is called. Defaults to true.
		/// </summary>
		protected bool _stopSequenceOnLeave;

		/// <summary>
		/// If true, the sequence will be reset during this node's OnEnter method if Keyframe Sequence Asset is set.
		/// </summary>
		protected bool _resetSequenceOnEntry;

		/// <summary>
		/// String name that links this node to an asset inside of a package.
		/// </summary>
		public string SequenceAssetLink;

        public SequenceNode()
		{
			_startSequenceOnEntry = true;
			_stopSequenceOnLeave = true;
			_resetSequenceOnEntry = false;
		}

		/// <summary>
		/// KeyframeSequence that is instantiated at AssetPackage load time from the AssetLink.
		/// </summary>
		[ContentSerializerIgnore]
		public KeyframeSequence<T> KeyframeSequence
		{
			get { return _keyframeSequence; }
			set { _keyframeSequence = value; }
		}

		/// <summary>
		/// Used to start the sequence node automatically when this node's OnEnter method is called.
		/// Defaults to true.
		/// </summary>
		public bool StartSequenceOnEntry
		{
			get { return _startSequenceOnEntry; }
			set { _startSequenceOnEntry = value; }
		}

		/// <summary>
		/// Used to stop the sequence automatically when this node's OnLeave method is called. Defaults to true.
		/// </summary>
		public bool StopSequenceOnLeave
		{
			get { return _stopSequenceOnLeave; }
			set { _stopSequenceOnLeave = value; }
		}

		/// <summary>
		/// If true, the sequence will be reset during this node's OnEnter method if Keyframe Sequence Asset is set.
		/// </summary>
		public bool ResetSequenceOnEntry
		{
			get { return _resetSequenceOnEntry; }
			set { _resetSequenceOnEntry = value; }
		}

		/// <summary>
		/// Called when this node starts applying to the target actor.
		/// </summary>
		public override void OnEnter(Actor targetActor)
		{
			// Both flags use the sequence directly, so it must have been created from the asset
			// link before the node is entered.
			if(_startSequenceOnEntry)
			{
				_keyframeSequence.Start();
			}

			// The reset runs after Start, so when both flags are set a running sequence begins
			// again from the start.
			if (_resetSequenceOnEntry == true)
			{
				_keyframeSequence.Reset();
			}
		}

		/// <summary>
		/// Called when this node gets removed from an actor's behavior tree.
		/// </summary>
		public override void OnRemoveFromActorList()
		{
			base.OnRemoveFromActorList();

			// Stopped unconditionally on removal, whatever StopSequenceOnLeave says.
			_keyframeSequence.Stop();
		}

		/// <summary>
		/// Called every frame that this node is active. ApplyToActor is what gives a node power
		/// in the behavior tree system, so this is where a node will do the bulk of its work.
		/// </summary>
		public override void ApplyToActor(Actor targetActor)
		{

		}

		/// <summary>
		/// Called when this node stops applying to the target actor.
		/// </summary>
		public override void OnLeave(Actor targetActor)
		{
			if(_stopSequenceOnLeave)
			{
				_keyframeSequence.Stop();
			}
		}

		/// <summary>
		/// Instantiates this node's keyframe sequence from the package archive.
		/// </summary>
		public override void InstantiateSequencesFromAssetLinks(Actor owningActor, SequenceUpdater sequenceUpdater, AssetPackage sourcePackage)
		{
			// The asset is loaded as KeyframeData of T; subclasses override this where the package
			// stores string keyframe data that must be resolved into T.
			KeyframeData<T> data = sourcePackage.GetAsset<KeyframeData<T>>(SequenceAssetLink);
			KeyframeSequence = sequenceUpdater.CreateSequence(data);
		}

		public override void UnregisterNodesFromUpdater(SequenceUpdater sequenceUpdater)
		{
			sequenceUpdater.UnregisterSequence(_keyframeSequence);
		}
	}

	public class TextureSequenceNode : SequenceNode<PrivaLix.Sprite.TextureRegion>
	{
		public override void InstantiateSequencesFromAssetLinks(Actor owningActor, SequenceUpdater sequenceUpdater, AssetPackage sourcePackage)
		{
			KeyframeDataString data = sourcePackage.GetAsset<KeyframeDataString>(SequenceAssetLink);
			// String keyframes are resolved into texture regions through the updater's texture
			// library.
			KeyframeSequence = sequenceUpdater.CreateSequence(sequenceUpdater.TextureLibrary, data);
		}
	}

	public class ActorStateSequenceNode : SequenceNode<ActorState>
	{
		public override void InstantiateSequencesFromAssetLinks(Actor owningActor, SequenceUpdater sequenceUpdater, AssetPackage sourcePackage)
		{
			KeyframeDataString data = sourcePackage.GetAsset<KeyframeDataString>(SequenceAssetLink);
			// String keyframes are resolved into actor states.
			KeyframeSequence = sequenceUpdater.CreateActorStateSequence(data);
		}
	}
}
