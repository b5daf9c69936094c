namespace RobotLegionLib.Scene
{
    /// <summary>
    /// Scenes the game can leave to from play.
    /// </summary>
    internal enum InGameExitTarget
    {
        Pause,
        Victory,
        Lose,
    }
}
