/*
 * Holds one achievement's fixed data: a label, title, description, an int value and the progress
 * needed to unlock it. Everything is set once in the constructor and is read-only afterwards;
 * AchievementProgressEntry reads Label, Value and ProgressToUnlock from it.
 */
namespace PrivaLix.Achievements
{
	public class AchievementDefinition
	{
		private string _label;
		private string _title;
		private string _description;
		private int _value;
		private int _progressToUnlock;

		public AchievementDefinition(string achievementLabel, string achievementTitle, string achievementDescription, int achievementValue, int progressToUnlock)
		{
			_label = achievementLabel;
			_title = achievementTitle;
			_description = achievementDescription;
			_value = achievementValue;
			_progressToUnlock = progressToUnlock;
		}

		public string Label { get { return _label; } }
		public string Title { get { return _title; } }
		public string Description { get { return _description; } }
		public int Value { get { return _value; } }
		public int ProgressToUnlock { get { return _progressToUnlock; } }
	}
}
