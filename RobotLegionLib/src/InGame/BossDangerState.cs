/*
 * Boss danger states; None is first, so it is the default value.
 */
namespace RobotLegionLib.InGame
{
    public enum BossDangerState
    {
        None,
        Danger,
        Doomed,
    }
}
