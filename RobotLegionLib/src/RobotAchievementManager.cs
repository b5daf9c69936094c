/*
 * Registers every game achievement with the base AchievementManager, keyed by its
 * RobotAchievementType name, and reports unlocks. Incrementor achievements take a target count,
 * while boolean ones unlock once. The constructor also builds a list of enum names so that
 * AddProgress can turn an enum value into the string key the base class uses.
 * OnAchievementAcquired writes a banner to the screen log and asks the global scene to display the
 * unlocked achievement.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix.Asset;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Misc;

using PrivaLix.Achievements;
using PrivaLix.Debug;

namespace RobotLegionLib
{
    /// <summary>
    /// Registers and tracks the achievements of the game.
    /// </summary>
    public class RobotAchievementManager : AchievementManager
    {
        // Constructor
        //
        public RobotAchievementManager()
        {
		  	// The last argument of each incrementor is the progress total needed, and it matches
		  	// the count in the description: 15, 250, 1000, 200000 and 9.
		  	base.AddIncrementorAchievement(RobotAchievementType.FIRST_ENCOUNTER.ToString(), "First Encounter", "Defeat 15 Enemies.", 10, 15);
            base.AddIncrementorAchievement(RobotAchievementType.WARMACHINE.ToString(), "Warmachine", "Defeat 250 Enemies.", 10, 250);
            base.AddIncrementorAchievement(RobotAchievementType.EXTERMINATION.ToString(), "Extermination", "Defeat 1000 Enemies.", 10, 1000);

            base.AddBooleanAchievement(RobotAchievementType.MECHANIC.ToString(), "Mechanic", "Buy An Upgrade.", 10);
            base.AddBooleanAchievement(RobotAchievementType.CRAFTSMAN.ToString(), "Craftsman", "Buy At Least One Upgrade In Every Category.", 10);
            base.AddBooleanAchievement(RobotAchievementType.ENGINEER.ToString(), "Engineer", "Buy All Upgrades.", 10);

            base.AddBooleanAchievement(RobotAchievementType.EASY_COME.ToString(), "Easy Come", "Have At Least 100000 Cash In Your Wallet.", 10);
            base.AddIncrementorAchievement(RobotAchievementType.EASY_GO.ToString(), "Easy Go", "Spend 200000 Cash Throughout The Game.", 10, 200000);
            base.AddBooleanAchievement(RobotAchievementType.MY_PRECIOUS.ToString(), "My Precious", "Pick Up All The Cash On Any Level After The 9th.", 10);

            base.AddBooleanAchievement(RobotAchievementType.JUGGERNAUT.ToString(), "Juggernaut", "Buy All Armor Upgrades.", 10);
            base.AddBooleanAchievement(RobotAchievementType.SELF_MAINTENANCE.ToString(), "Self Maintenance", "Buy All Regeneration Upgrades.", 10);
            base.AddBooleanAchievement(RobotAchievementType.SPRINTER.ToString(), "Sprinter", "Buy All Speed Upgrades.", 10);

            base.AddBooleanAchievement(RobotAchievementType.HEAVY_WEAPONS.ToString(), "Heavy Weapons", "Buy All Damage Upgrades.", 10);
            base.AddBooleanAchievement(RobotAchievementType.RELENTLESS_FIRE.ToString(), "Relentless Fire", "Buy All Rate Of Fire Upgrades.", 10);
            base.AddBooleanAchievement(RobotAchievementType.BULLETSTORM.ToString(), "Bulletstorm", "Buy All Multishot Upgrades.", 10);

            base.AddBooleanAchievement(RobotAchievementType.MAGNETIZER.ToString(), "Magnetizer", "Buy All Cash Magnet Upgrades.", 10);
            base.AddBooleanAchievement(RobotAchievementType.ECONOMIST.ToString(), "Economist", "Buy All Cash Bonus Upgrades.", 10);

            base.AddBooleanAchievement(RobotAchievementType.SHARPSHOOTER.ToString(), "Sharpshooter", "Win A Level Hitting A Target With Every Volley.", 10);
            base.AddBooleanAchievement(RobotAchievementType.THE_LAST_STAND.ToString(), "The Last Stand", "Complete A Level After The 9th Without Moving.", 10);
            base.AddBooleanAchievement(RobotAchievementType.LIBERATOR.ToString(), "Liberator", "Defeat The Final Boss.", 10);
            base.AddIncrementorAchievement(RobotAchievementType.FLAWLESS_VICTORY.ToString(), "Flawless Victory", "Complete 9 Levels With A Perfect Victory.", 10, 9);
            
            // The list is filled in the order GetValues returns and later indexed by the enum's
            // integer value. The values must therefore run 0, 1, 2 and onward in that order, or a
            // lookup gets the wrong name or goes out of range.
            Enum[] values = PrivaLix.Misc.EnumUtil.GetValues(typeof(RobotAchievementType));
            achievementStrings = new List<string>(values.Length);

				for (int index = 0; index < values.Length; index++)
            {
					RobotAchievementType enumItem = (RobotAchievementType)values[index];
				String name = enumItem.ToString();
					achievementStrings.Add(name);
				}
        }

        protected override void OnAchievementAcquired(AchievementDefinition definition)
		{
			// The banner goes to the on-screen log before the global scene shows the achievement.
			ScreenLogComponent.AddLog("******************************");
			ScreenLogComponent.AddLog("* GOT ACHIEVEMENT!");
			ScreenLogComponent.AddLog("*   "+definition.Label);
			ScreenLogComponent.AddLog("******************************");
			
			RobotGlobals.GlobalScene.ShowAchievement(definition);
		}


        public void AddProgress(RobotAchievementType achievementType, int progressAmount)
        {
            // Uses the same ToString name that was used at registration, such as FIRST_ENCOUNTER,
            // so the progress reaches the matching base entry.
            base.AddProgress(achievementStrings[(int)achievementType], progressAmount);
		}


        private List<String> achievementStrings;
    }
}
