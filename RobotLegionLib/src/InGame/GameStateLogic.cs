/*
 * Plain data types for a spawning schedule. An entry holds public fields with defaults: time 0,
 * distance 0, kills 0, an amount of 1, type Goof, and angle and density -1. The schedule wraps a
 * list of entries that the content pipeline fills.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using PrivaLix.Misc;

namespace RobotLegionLib.InGame
{
	public class SpawningScheduleEntry
	{
		public float Time = 0.0f;
		public int Distance = 0;
		public int Kills = 0;
		
		public int Amount = 1;
		public EnemyType Type = EnemyType.Goof;
		
		public int Angle = -1;
		public int Density = -1;
	}

	public class SpawningSchedule
	{
		private List<SpawningScheduleEntry> _scheduleEntries;

		public SpawningSchedule()
		{
			// Starts with room for 16 entries; the list grows as the content reader adds more.
			_scheduleEntries = new List<SpawningScheduleEntry>(16);
		}

		// Get-only, so the content reader fills it only when it is marked for serialization.
		[ContentSerializer]
		public List<SpawningScheduleEntry> ScheduleEntries
		{
			get {return _scheduleEntries;}
		}
	}
}
