/*
 * Status codes with fixed values 0–4; None, the default 0, means no error.
 */
namespace RobotLegionLib
{
    public enum GamerErrorStatus
    {
        None = 0,
        NoDevice = 1,
        NotEnoughSpace = 2,
        ReadError = 3,
        WriteError = 4
    }
}
