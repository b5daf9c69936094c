/*
 * Eight upgrade kinds, numbered 0–7 in declaration order.
 */
namespace RobotLegionLib
{
    public enum UpgradeType
    {
        Armor,
        Regeneration,
        Speed,
        Damage,
        RateOfFire,
        Multishot,
        CashMagnet,
        CashBonus
    }
}
