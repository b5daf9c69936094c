using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaLix.Achievements
{
    /// <summary>
    /// Provide a holder/data structure to record a set of achievements and 
    /// achievement progess.  This is the default design and organization, but 
    /// has to be derived to flesh out additional needed functionalty based
    /// achievements and acheivement progress is tracked.
    /// </summary>
    public abstract class AchievementManager
    {
        /// <summary>
        /// A collection of all acheivement defintions.
        /// </summary>
        private List<AchievementDefinition> _achievements;
        /// <summary>
        /// A collection of achievement progress for the progress tracking 
        /// system.
        /// </summary>
        private List<AchievementProgressEntry> _progressEntries;

		/// <summary>
		/// Behavior to take when achievement is earned.
		/// </summary>
		/// <param name="definition">Achievement that was earned.</param>
		protected abstract void OnAchievementAcquired(AchievementDefinition definition);

		/// <summary>
		/// Definitions and progress entries start empty and are added in pairs by
		/// AddIncrementorAchievement, so each definition normally has exactly one progress entry.
		/// </summary>
		public AchievementManager() 
		{
			_achievements = new List<AchievementDefinition>();
            _progressEntries = new List<AchievementProgressEntry>();
        }

        /// <summary>
        /// Counts definitions, not progress entries.
        /// </summary>
        public int Count 
		{
			get { return _achievements.Count; }
		}

        /// <summary>
        /// Gets the number of completed achievements.
        /// </summary>
        public int UnlockedCount
        {
            get
            {
                // Counts over progress entries.
                int count = 0;
                foreach (AchievementProgressEntry entry in _progressEntries)
                {
                    if (entry.IsUnlocked()) count++;
                }
                return count;
            }
        }
        /// <summary>
        /// Gets the current value total of all acquired achievemnts.
        /// </summary>
        public int CurrentValue
        {
            get
            {
                // Uses the value held on each unlocked progress entry. An entry rebuilt by
                // ReadProgressData takes its value from the current definition.
                int value = 0;
                foreach (AchievementProgressEntry entry in _progressEntries)
                {
                    if (entry.IsUnlocked()) value += entry.Value;
                }
                return value;
            }
        }
        /// <summary>
        /// Gets the total value of all possible achievements.
        /// </summary>
        public int TotalValue
        {
            get
            {
                // Sums every definition whether or not it has progress. For example, values 10, 20
                // and 5 give 35.
                int value = 0;
                foreach (AchievementDefinition definition in _achievements)
                {
					value += definition.Value;
                }
                return value;
            }
        }

        /// <summary>
        /// Adds a simple boolean achievement.  Called in the derived class 
        /// achievement setup.
        /// </summary>
        /// <param name="achievementLabel">Achievement key.</param>
        /// <param name="achievementTitle">Display title.</param>
        /// <param name="achievementDescription">Full description.</param>
        /// <param name="achievementValue">Achievement point value.</param>
        public void AddBooleanAchievement(string achievementLabel, string achievementTitle, string achievementDescription, int achievementValue)
        {
            // A boolean achievement is an incrementor that needs 1 progress, so a single Unlock or
            // AddProgress(label, 1) completes it.
            AddIncrementorAchievement(achievementLabel, achievementTitle, achievementDescription, achievementValue, 1);
        }
        /// <summary>
        /// Adds aan incrementor achievement.  Called in the derived class 
        /// achievement setup.
        /// </summary>
        /// <param name="achievementLabel">Achievement key.</param>
        /// <param name="achievementTitle">Display title.</param>
        /// <param name="achievementDescription">Full description.</param>
        /// <param name="achievementValue">Achievement point value.</param>
        /// <param name="progressRequired">Amount of progress required for the achievement to be unlocked.</param>
        public void AddIncrementorAchievement(string achievementLabel, string achievementTitle, string achievementDescription,
            int achievementValue, int progressRequired)
        {
            // Must be a legitimately-valued incrementer achievement for the amount required to earn the achievement
            if (progressRequired > 0)
            {
                // The first definition for a label wins; a later add with the same label is
                // ignored. A progressRequired of zero or less adds nothing at all.
                AchievementDefinition existingAchievement = GetAchievementDefinition(achievementLabel);

                // Do not override achievements
                if (existingAchievement == null)
                {
                    AchievementDefinition achievementDefinition = new AchievementDefinition(achievementLabel,
                        achievementTitle, achievementDescription, achievementValue, progressRequired);
                    _achievements.Add(achievementDefinition);
                    // Whenever existing achievements are added they should be 
                    // accompanied by their default progress data as well.
                    _progressEntries.Add(new AchievementProgressEntry(achievementDefinition, 0));
                }
            }
        }

        /// <summary>
        /// Unlocks an achievement.
        /// </summary>
        /// <param name="achievementLabel">Achievement key.</param>
        public void Unlock(string achievementLabel)
        {
            // Get the achievement
            AchievementProgressEntry achievementProgress = GetAchievementProgress(achievementLabel);

            // The label must be registered: the progress lookup returns null for an unknown label
            // and it is used here directly. The state is read before filling so the callback fires
            // only on the locked-to-unlocked change, never on a repeat unlock.
            bool wasAchieved = achievementProgress.IsUnlocked();

            achievementProgress.FillProgress();

            // If newly unlocked fire a callback
            if (!wasAchieved && achievementProgress.IsUnlocked())
            {
                AchievementDefinition achievementDefinition = GetAchievementDefinition(achievementLabel);
                OnAchievementAcquired(achievementDefinition);
            }
        }

        /// <summary>
        /// Adds progress to an incrementor achievement.
        /// </summary>
        /// <param name="progressAmount">Amount of progress added to the achievement.</param>
        public void AddProgress(string achievementLabel, int progressAmount)
        {
            // Progress must be a positive valued amount
            if (progressAmount >= 0)
            {
                // Get the achievement
                AchievementProgressEntry achievementProgress = GetAchievementProgress(achievementLabel);

                // The state is read before adding, so crossing the threshold fires the callback
                // once. Progress added after unlocking fires nothing. Negative amounts are ignored
                // entirely.
                bool wasAchieved = achievementProgress.IsUnlocked();

                achievementProgress.AddProgress(progressAmount);

                // If newly unlocked fire a callback
                if (!wasAchieved && achievementProgress.IsUnlocked())
                {
                    AchievementDefinition achievementDefinition = GetAchievementDefinition(achievementLabel);
                    OnAchievementAcquired(achievementDefinition);
                }
            }
        }

        /// <summary>
        /// Gets achievement status.
        /// </summary>
        public bool IsUnlocked(string achievementLabel)
        {
            // Unlike GetProgress and Unlock, this tolerates an unknown label and reports it as
            // locked.
            AchievementProgressEntry progressEntry = GetAchievementProgress(achievementLabel);

            if (progressEntry == null)
            {
                return false;
            }

            return progressEntry.IsUnlocked();
        }

        /// <summary>
        /// Gets display achievement title.
        /// </summary>
        /// <param name="achievementLabel">Achievement key.</param>
        public string GetTitle(string achievementLabel)
        {
            AchievementDefinition achievementDefinition = GetAchievementDefinition(achievementLabel);
            // An unknown label gives an empty string rather than null.
            if (achievementDefinition == null) return "";

            return achievementDefinition.Title;
        }

        /// <summary>
        /// Gets display achievement description.
        /// </summary>
        /// <param name="achievementLabel">Achievement key.</param>
        public string GetDescription(string achievementLabel)
        {
            AchievementDefinition achievementDefinition = GetAchievementDefinition(achievementLabel);
            if (achievementDefinition == null) return "";

            return achievementDefinition.Description;
        }

        /// <summary>
        /// Gets achievement progress amount.
        /// </summary>
        /// <param name="achievementLabel">Achievement key.</param>
        public int GetProgress(string achievementLabel)
        {
            // The label must be registered. An unknown label gives a null entry, and reading
            // Progress from it throws NullReferenceException.
            return GetAchievementProgress(achievementLabel).Progress;
        }

        /// <summary>
        /// Gets achievement progress required amount.
        /// </summary>
        /// <param name="achievementLabel">Achievement key.</param>
        public int GetProgressRequired(string achievementLabel)
        {
            return GetAchievementProgress(achievementLabel).ProgressRequired;
        }

        /// <summary>
        /// Only progress is reset; definitions stay, and no callback fires for the change.
        /// </summary>
        public void ClearProgressData()
        {
            foreach (AchievementProgressEntry entry in _progressEntries)
            {
                entry.Progress = 0;
            }
        }

        public AchievementProgressData WriteProgressData()
        {
            // Builds new entries that carry only the label and progress, so later changes to the
            // live entries do not alter the returned data.
            AchievementProgressData progressData = new AchievementProgressData(_progressEntries.Count);

            foreach (AchievementProgressEntry sourceEntry in _progressEntries)
            {
                AchievementProgressEntry destEntry = new AchievementProgressEntry();
                destEntry.Label = sourceEntry.Label;
                destEntry.Progress = sourceEntry.Progress;
				
				progressData.ProgressEntries.Add(destEntry);
            }

            return progressData;
        }

        public void ReadProgressData(AchievementProgressData progressData)
        {
            // Progress is rebuilt from the saved data. An achievement missing from it starts again
            // at no progress. A saved label with no current definition is dropped.
            _progressEntries.Clear();
            foreach (AchievementProgressEntry entry in progressData.ProgressEntries)
            {
                AchievementDefinition definition = GetAchievementDefinition(entry.Label);
                
                // Found it, add the current progress
                if (definition != null)
                {
                    _progressEntries.Add(new AchievementProgressEntry(definition, entry.Progress));
                }
            }
            foreach (AchievementDefinition definition in _achievements)
            {
                if (GetAchievementProgress(definition.Label) == null)
                    _progressEntries.Add(new AchievementProgressEntry(definition, 0));
            }
        }

        /// <summary>
        /// Linear scan using ordinal string equality. Returns null for an unknown label.
        /// </summary>
        private AchievementDefinition GetAchievementDefinition(string achievementLabel)
        {
            foreach (AchievementDefinition achievementDefinition in _achievements)
            {
                if (achievementDefinition.Label == achievementLabel)
                    return achievementDefinition;
            }
			
			return null;
        }

        /// <summary>
        /// Returns the first entry with a matching label, or null.
        /// </summary>
        private AchievementProgressEntry GetAchievementProgress(string achievementLabel)
        {
            foreach (AchievementProgressEntry achievementProgress in _progressEntries)
            {
                if (achievementProgress.Label == achievementLabel)
                    return achievementProgress;
            }

            return null;
        }
    }
}
