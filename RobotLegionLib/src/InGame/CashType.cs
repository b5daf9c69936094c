/*
 * Cash pickup sizes, matching the per-kind cash counts in EnemyParameter.
 */
namespace RobotLegionLib.InGame
{
    public enum CashType
    {
        Small,
        Medium,
        Large,
        Boss,
    }
}
