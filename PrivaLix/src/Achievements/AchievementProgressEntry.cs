/*
 * Tracks progress toward one AchievementDefinition. Value and ProgressRequired read through to the
 * definition, while Label is copied at construction and can be changed on its own. Progress grows
 * through AddProgress, saturating at Int32.MaxValue, or jumps straight to the goal with
 * FillProgress.
 */
using System;

namespace PrivaLix.Achievements
{
	public class AchievementProgressEntry
	{
		private int _progress;
		private string _label;
		private AchievementDefinition _definition;

		public AchievementProgressEntry()
		{
		}

		public AchievementProgressEntry(AchievementDefinition definition, int progress)
		{
			_progress = progress;
			_definition = definition;
			_label = _definition.Label;
		}

		public string Label { get { return _label; } set { _label = value; } }
		/// <summary>
		/// Value, ProgressRequired, FillProgress and IsUnlocked all dereference _definition, which
		/// the parameterless constructor leaves null.
		/// </summary>
		public int Value { get { return _definition.Value; } }
		public int Progress { get { return _progress; } set { _progress = value; } }
		public int ProgressRequired { get { return _definition.ProgressToUnlock; } }

		public void FillProgress()
		{
			_progress = _definition.ProgressToUnlock;
		}

		public void AddProgress(int progressAmount)
		{
			// The room left is checked before adding, so a large amount is clamped, not wrapped.
			if (progressAmount < Int32.MaxValue - _progress)
			{
				_progress += progressAmount;
			}
			else
			{
				// Example: progress 10 plus an amount of Int32.MaxValue - 5 fails the check above
				// and is stored as Int32.MaxValue.
				_progress = Int32.MaxValue;
			}
		}

		public bool IsUnlocked()
		{
			// Progress past the goal still counts as unlocked.
			return _progress >= _definition.ProgressToUnlock;
		}
	}
}
