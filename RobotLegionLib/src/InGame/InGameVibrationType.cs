/*
 * Two vibration strengths; Weak is the default zero value.
 */
namespace RobotLegionLib.InGame
{
    public enum InGameVibrationType
    {
        Weak,
        Strong,
    }
}
