/*
 * Per-enemy tuning values: touch damage, min/max ranges for the behaviour update interval and
 * angle deviation, hero-reaction switch, distance and chance, and one drop count per CashType.
 */
namespace RobotLegionLib.InGame
{
    public struct EnemyParameter
    {
        public int TouchDamage;
        public float BehaviourUpdateIntervalMin;
        public float BehaviourUpdateIntervalMax;
        public int BehaviourAngleDeviationMin;
        public int BehaviourAngleDeviationMax;
        public bool BehaviourRandom;
        public bool BehaviourHeroReactionEnabled;
        public float BehaviourHeroReactionDistance;
        public int BehaviourHeroReactionChance;
        public int SmallCashCount;
        public int MediumCashCount;
        public int LargeCashCount;
        public int BossCashCount;
    }
}
