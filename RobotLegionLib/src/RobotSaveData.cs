/*
 * Holds a player's persistent progress: lifetime counters, per-stage result and best earnings for
 * 18 stages, upgrade levels and achievement progress. ApplySessionStats folds one finished session
 * into these values and unlocks achievements, then saves the profile and refreshes the on-screen
 * cash counter. GetUpgrades builds the upgrade list lazily when none is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RobotLegionLib.InGame;
using PrivaLix.Misc;
using PrivaLix.Achievements;
using PrivaLix.Asset;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace RobotLegionLib
{
    public class RobotSaveData
    {
        /// <summary>
        /// Caps for the lifetime counters; each update in ApplySessionStats adds the new amount,
        /// then takes the minimum with these.
        /// </summary>
        private const int MAX_TIMES_KILLED = 99999;
        private const int MAX_HITS_TAKEN = 99999;
        private const int MAX_ENEMIES_DESTROYED = 99999;
        private const int MAX_TOTAL_CASH = 9999999;

        public int CurrentCash;
        public int TotalCash;
        public int EnemiesDestroyed;
        public int HitsTaken;
        public int TimesKilled;

        public StageVictoryType[] StageVictory;
        public int[] StageMoney;

        private List<RobotUpgradeData> _upgrades;

        public AchievementProgressData AchievementProgress;

        public RobotSaveData()
        {
            // Fixed at 18 stages; both arrays are indexed by the session's stage index.
            StageVictory = new StageVictoryType[18];
            StageMoney = new int[18];
        }

        public List<RobotUpgradeData> Upgrades
        {
            get { return _upgrades; }
            set { _upgrades = value; }
        }

        public bool IsFirstPlay()
        {
            // True only when stage 0 is uncleared and no cash was ever earned.
            return this.GetFirstUnclearedLevel() == 1 && this.TotalCash == 0;
        }

        public int GetFirstUnclearedLevel()
        {
            int stageIndex = 0;
            for (stageIndex = 0; stageIndex < StageVictory.Length; stageIndex++)
            {
                if (StageVictory[stageIndex] == StageVictoryType.None) { break; }
            }

            // Returns a 1-based stage number. With stages 0 and 1 cleared and stage 2 at None it
            // returns 3; none cleared gives 1; all 18 cleared gives 18, the last stage, rather
            // than 19.
            return (stageIndex == StageVictory.Length ? stageIndex : stageIndex + 1);
        }

        public List<RobotUpgradeData> GetUpgrades()
        {
            if (_upgrades == null)
            {
                // Builds one entry per UpgradeType value by casting its position to the enum,
                // which relies on the values running from 0 to count minus 1.
                Enum[] upgradeTypes = EnumUtil.GetValues(typeof(UpgradeType));

                _upgrades = new List<RobotUpgradeData>(upgradeTypes.Length);
                for (int i = 0; i < upgradeTypes.Length; i++)
                {
                    _upgrades.Add(new RobotUpgradeData((UpgradeType)i));
                }
            }

            return _upgrades;
        }

        public void ApplySessionStats(InGameSessionStats sessionStats, bool bVictory)
        {
            if (bVictory)
            {
                if (sessionStats.StageIndex < StageVictory.Length)
                {
                    StageVictoryType currentLevelStatus = StageVictory[sessionStats.StageIndex];
                    // A Perfect result is never downgraded; any other status is rewritten by this
                    // win. A win with hits stays Normal, while a hitless win becomes Perfect and
                    // adds one to the flawless-victory progress.
                    if (currentLevelStatus != StageVictoryType.Perfect)
                    {
                        StageVictory[sessionStats.StageIndex] = (sessionStats.HitsTaken == 0 ? StageVictoryType.Perfect : StageVictoryType.Normal);
                        if (StageVictory[sessionStats.StageIndex] == StageVictoryType.Perfect)
                        {
                            RobotGlobals.Achievements.AddProgress(RobotAchievementType.FLAWLESS_VICTORY.ToString(), 1);
                        }
                    }
                    // Keeps the best earnings ever reached on this stage.
                    StageMoney[sessionStats.StageIndex] = Math.Max(StageMoney[sessionStats.StageIndex], sessionStats.GetTotalEarnings(bVictory));
                }

                //Achievements
                if (sessionStats.StageIndex >= 9)
                {
                    // These two unlocks apply only from stage index 9 upward, per the enclosing
                    // test.
                    if (!sessionStats.PlayerHasMoved)
                    {
                        RobotGlobals.Achievements.Unlock(RobotAchievementType.THE_LAST_STAND.ToString());
                    }

                    if (sessionStats.CollectedCash >= sessionStats.SpawnedCash)
                    {
                        RobotGlobals.Achievements.Unlock(RobotAchievementType.MY_PRECIOUS.ToString());
                    }
                }

                // Checked on every win, whatever the stage.
                if (!sessionStats.PlayerHasLiveVolleys)
                {
                    RobotGlobals.Achievements.Unlock(RobotAchievementType.SHARPSHOOTER.ToString());
                }
            }
            else
            {
                // Only a defeat counts as a death; the totals below apply to both outcomes, using
                // the earnings for that outcome.
                TimesKilled = Math.Min(TimesKilled + 1, MAX_TIMES_KILLED);
            }

            EnemiesDestroyed = Math.Min(EnemiesDestroyed + sessionStats.EnemiesDestroyed, MAX_ENEMIES_DESTROYED);
            HitsTaken = Math.Min(HitsTaken + sessionStats.HitsTaken, MAX_HITS_TAKEN);
            CurrentCash = Math.Min(CurrentCash + sessionStats.GetTotalEarnings(bVictory), MAX_TOTAL_CASH);
            TotalCash = Math.Min(TotalCash + sessionStats.GetTotalEarnings(bVictory), MAX_TOTAL_CASH);

            // This compares the current balance after the cap, not the lifetime total.
            if (CurrentCash > 100000)
            {
                RobotGlobals.Achievements.Unlock(RobotAchievementType.EASY_COME.ToString());
            }

            // Saved on every call, win or loss.
            CurrentProfileHandler.WriteGamerSaveData();
            RobotGlobals.GlobalScene.ButtonGuide.UpdateCashCounter();
        }
    }
}
