/*
 * Boss attack kinds; members mirror BossBulletType one for one.
 */
namespace RobotLegionLib.InGame
{
    public enum BossAttackType
    {
        Spiral,
        Spread,
        Rocket,
    }
}
