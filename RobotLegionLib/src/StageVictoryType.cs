/*
 * Stage result; None, the default, comes before Normal and Perfect.
 */
namespace RobotLegionLib
{
    public enum StageVictoryType
    {
        None,
        Normal,
        Perfect
    }
}
