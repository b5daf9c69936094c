/*
 * Where the in-game scene can exit to; Unknown is the default.
 */
namespace RobotLegionLib.Scene
{
    internal enum InGameExitTarget
    {
        Unknown,
        Pause,
        Victory,
        Lose,
    }
}
