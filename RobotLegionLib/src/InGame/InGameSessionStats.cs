/*
 * Holds the tallies for the level being played: cash spawned and collected, hits taken, enemies
 * destroyed, the movement and volley flags, and the stage index. Initialize resets all of them at
 * the start of a level. SetCashCounter must be given an on-screen counter before CollectedCash is
 * assigned, because the setter passes each new value to that counter. At the end of the level,
 * GetTotalEarnings combines the collected cash, the upgrade-based cash bonus and a result
 * multiplier into the payout.
 */
using PrivaLix.Actor;
namespace RobotLegionLib.InGame
{
    /// <summary>
    /// Maintains a consistent state about the current level
    /// </summary>
    public class InGameSessionStats
    {
        #region Constants

        /// <summary>
        /// Payout multipliers picked by GetTotalEarnings: half on a loss, full on a victory with
        /// hits taken, and one and a half on a victory with no hits.
        /// </summary>
        const float LOSE_VICTORY_CASH = 0.5f;
        const float NORMAL_VICTORY_CASH = 1.0f;
        const float PERFECT_VICTORY_CASH = 1.5f;

        #endregion // Constants

        #region Members

        // The number of the stage, 0-indexed
        private int _currentStageIndex;

        // The amount of spawned cash at the beginning of a level
        private int _spawnedCash;
        // The current amount of cash gathered in a level
        private int _collectedCash;
        // How many times the player has taken damage
        private int _hitsTaken;
        // How many enemies have been destroyed by the player
        private int _enemiesDestroyed;

        // The on-screen counter used to show the cash value 
        private CounterSpriteActor _cashCounter = null;
        
        // Champion tracking stats
        private bool _playerHasMoved;
        private bool _playerHasLiveVolleys;

        #endregion // Members

        #region Constructor

        public InGameSessionStats()
        {
        }

        #endregion // Constructor

        #region Properties

        public int SpawnedCash
        {
            get { return _spawnedCash; }
            set { _spawnedCash = value; }
        }
        
        public int CollectedCash
        {
            get { return _collectedCash; }
            set 
            { 
                _collectedCash = value;
                _cashCounter.SetValue(_collectedCash);
            }
        }

        /// <summary>
        /// Reads the saved CashBonus upgrade level on every call and maps levels 0 to 3 onto a 0,
        /// 15, 30 or 45 percent bonus; any other level falls through and gives 0.
        /// </summary>
        public float CashBonusFactor
        {
            get
            {
                float bonusFactor = 0.0f;
                switch (RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.CashBonus].Level)
                {
                    case 0:
                        bonusFactor = 0;
                        break;
                    case 1:
                        bonusFactor = 0.15f;
                        break;
                    case 2:
                        bonusFactor = 0.3f;
                        break;
                    case 3:
                        bonusFactor = 0.45f;
                        break;
                }
                return bonusFactor;
            }
        }

        /// <summary>
        /// The product is truncated toward zero, so 200 collected at upgrade level 2 gives a bonus
        /// of 60.
        /// </summary>
        public int CashBonus
        {
            get { return (int)(CollectedCash * CashBonusFactor); }
        }
        
        public bool PlayerHasMoved
        {
            get { return _playerHasMoved; }
            set { _playerHasMoved = value; }
        }

        public bool PlayerHasLiveVolleys
        {
            get { return _playerHasLiveVolleys; }
            set { _playerHasLiveVolleys = value; }
        }

        public int HitsTaken
        {
            get { return _hitsTaken; }
            set { _hitsTaken = value; }
        }

        public int EnemiesDestroyed
        {
            get { return _enemiesDestroyed; }
            set { _enemiesDestroyed = value; }
        }

        /// <summary>
        /// Read-only here; only Initialize sets it.
        /// </summary>
        public int StageIndex
        {
            get { return _currentStageIndex; }
        }

        #endregion // Properties

        #region Utility

        /// <summary>
        /// stageNumber is 1-based, so stage 1 gives StageIndex 0. Collected cash is reset through
        /// the field rather than the property, so no counter is needed yet and the counter display
        /// is left unchanged.
        /// </summary>
        public void Initialize(int stageNumber)
        {
            // Initialize the local data to a consistent state
            _collectedCash = 0;
            _spawnedCash = 0;
            _hitsTaken = 0;
            _enemiesDestroyed = 0;
            _playerHasMoved = false;
            _playerHasLiveVolleys = false;
            _currentStageIndex = stageNumber - 1;
        }

        public void Cleanup()
        {
        }

        /// <summary>
        /// The counter is kept by reference and receives every later CollectedCash assignment.
        /// </summary>
        public void SetCashCounter(CounterSpriteActor counter)
        {
            _cashCounter = counter;
        }

        /// <summary>
        /// Example: 200 collected plus the level-2 bonus of 60 makes 260. A no-hit victory then
        /// pays (int)(260 × 1.5) = 390, a victory with hits pays 260, and a loss pays 130.
        /// </summary>
        public int GetTotalEarnings(bool isVictory)
        {
            float victoryCash = NORMAL_VICTORY_CASH;
            if (isVictory)
            {
                victoryCash = _hitsTaken == 0 ? PERFECT_VICTORY_CASH : NORMAL_VICTORY_CASH;
            }
            else
            {
                victoryCash = LOSE_VICTORY_CASH;
            }

            return (int)((CollectedCash + CashBonus) * victoryCash);
        }

        #endregion // Utility
    }
}
