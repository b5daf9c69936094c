/*
 * Holds a list of AchievementProgressEntry items. The parameterless constructor leaves the list
 * null, and count only sets the list's starting capacity.
 */
using System.Collections.Generic;

namespace PrivaLix.Achievements
{
	public class AchievementProgressData
	{
		public List<AchievementProgressEntry> ProgressEntries;

		public AchievementProgressData()
		{
		}

		public AchievementProgressData(int count)
		{
			ProgressEntries = new List<AchievementProgressEntry>(count);
		}
	}
}
