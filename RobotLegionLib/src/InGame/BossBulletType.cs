/*
 * Boss bullet kinds, named and ordered like BossAttackType.
 */
namespace RobotLegionLib.InGame
{
    public enum BossBulletType
    {
        Spiral,
        Spread,
        Rocket,
    }
}
