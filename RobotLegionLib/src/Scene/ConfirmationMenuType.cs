/*
 * Confirmation dialog kinds; all but RestartStage have a matching SCENE_CONFIRM constant.
 */
namespace RobotLegionLib.Scene
{
    public enum ConfirmationMenuType
    {
        Exit,
        NewGame,
        ExitStage,
        GotoTitle,
        CancelOptions,
        PurchaseGame,
        Error,
        RestartStage
    }
}
