/*
 * Twenty-one achievements with explicit int values 0–20, so the values stay fixed if members are
 * reordered; EnemySpawner adds progress to the first three on every enemy death.
 */
namespace RobotLegionLib
{
    public enum RobotAchievementType : int
    {
        FIRST_ENCOUNTER = 0,
        WARMACHINE = 1,
        EXTERMINATION = 2,
        MECHANIC = 3,
        CRAFTSMAN = 4,
        ENGINEER = 5,
        EASY_COME = 6,
        EASY_GO = 7,
        MY_PRECIOUS = 8,
        JUGGERNAUT = 9,
        SELF_MAINTENANCE = 10,
        SPRINTER = 11,
        HEAVY_WEAPONS = 12,
        RELENTLESS_FIRE = 13,
        BULLETSTORM = 14,
        MAGNETIZER = 15,
        ECONOMIST = 16,
        SHARPSHOOTER = 17,
        THE_LAST_STAND = 18,
        LIBERATOR = 19,
        FLAWLESS_VICTORY = 20
    }
}
