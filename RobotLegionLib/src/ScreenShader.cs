/*
 * Screen shader choices; Standard comes first and is thus the default.
 */
namespace RobotLegionLib
{
    public enum ScreenShader
    {
        Standard,
        Grayscale,
        Sepia
    }
}
