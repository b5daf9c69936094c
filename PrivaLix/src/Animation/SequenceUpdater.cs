/*
 * Tracks sequences in two lists: every registered sequence, and the subset now playing, which is
 * the subset Update ticks. Registering sets the sequence's CurrentUpdater to this updater and, if
 * the sequence is already playing, adds it to the active list. Unregistering undoes both steps in
 * reverse order. Each CreateSequence method builds one kind of sequence and registers it in a
 * single step. OnSequenceStart and OnSequenceStop keep the active list in step with play state,
 * without duplicates.
 */
using System;
using System.Collections.Generic;
using PrivaLix.Sprite;

namespace PrivaLix.Animation
{
	public class SequenceUpdater
	{
		private List<Sequence> _registeredSequences;
		private List<Sequence> _activeSequences;
		/// <summary>
		/// A reused copy of the active list for Update, cleared at the end of each pass.
		/// </summary>
		private List<Sequence> _activeSequencesBeingTicked;

		public TextureLibrary TextureLibrary;

		public SequenceUpdater(int initialCapacity)
		{
			_registeredSequences = new List<Sequence>(initialCapacity);
			_activeSequences = new List<Sequence>(initialCapacity);
			_activeSequencesBeingTicked = new List<Sequence>(initialCapacity);
		}

		public int RegisteredSequenceCount { get { return _registeredSequences.Count; } }
		public int ActiveSequenceCount { get { return _activeSequences.Count; } }

		public void RegisterSequence(Sequence sequence)
		{
			// Registering the same sequence a second time is ignored, so CurrentUpdater and the
			// lists are left untouched.
			if (!_registeredSequences.Contains(sequence))
			{
				sequence.CurrentUpdater = this;
				_registeredSequences.Add(sequence);

				if (sequence.IsPlaying)
				{
					OnSequenceStart(sequence);
				}
			}
		}

		public void UnregisterSequence(Sequence sequence)
		{
			if (_registeredSequences.Contains(sequence))
			{
				// The sequence leaves the active list before its updater link is cleared, so
				// Update stops ticking it.
				if (sequence.IsPlaying)
				{
					OnSequenceStop(sequence);
				}
				sequence.CurrentUpdater = null;
				_registeredSequences.Remove(sequence);
			}
		}

		public KeyframeSequence<T> CreateSequence<T>(KeyframeData<T> keyframeData)
		{
			KeyframeSequence<T> keyframeSequence = new KeyframeSequence<T>(keyframeData);
			RegisterSequence(keyframeSequence);
			return keyframeSequence;
		}

		public TextureSequence CreateSequence(TextureLibrary textureLibrary, KeyframeDataString keyframeData)
		{
			TextureSequence textureSequence = new TextureSequence(textureLibrary, keyframeData);
			RegisterSequence(textureSequence);
			return textureSequence;
		}

		public FunctionCallSequence CreateSequence(Actor.Actor owningActor, KeyframeDataString keyframeData)
		{
			FunctionCallSequence functionCallSequence = new FunctionCallSequence(owningActor, keyframeData);
			RegisterSequence(functionCallSequence);
			return functionCallSequence;
		}

		public ActorStateSequence CreateActorStateSequence(KeyframeDataString keyframeData)
		{
			ActorStateSequence actorStateSequence = new ActorStateSequence(keyframeData);
			RegisterSequence(actorStateSequence);
			return actorStateSequence;
		}

		public void OnSequenceStart(Sequence startedSequence)
		{
			if (!_activeSequences.Contains(startedSequence))
			{
				_activeSequences.Add(startedSequence);
			}
		}

		public void OnSequenceStop(Sequence stoppedSequence)
		{
			// Removing a sequence that is not active does nothing.
			_activeSequences.Remove(stoppedSequence);
		}

		/// <summary>
		/// Ticks a copy of the active list, so a Tick may start or stop sequences. The copy is
		/// kept between updates, as ActorList does with its state changes.
		/// </summary>
		public void Update(float deltaSeconds)
		{
			// Because the loop walks the copy, a sequence stopped by an earlier Tick is still
			// ticked in this pass. A sequence started during the pass waits for the next Update.
			_activeSequencesBeingTicked.AddRange(_activeSequences);
			foreach (Sequence activeSequence in _activeSequencesBeingTicked)
			{
				activeSequence.Tick(deltaSeconds);
			}
			_activeSequencesBeingTicked.Clear();
		}
	}
}
