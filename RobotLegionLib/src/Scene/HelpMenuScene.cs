/*
 * Help screen built on the tutorial scene, without scanlines and with its own button guide.
 * Pressing MenuCancel on the main controller plays the cancel sound and switches to the TitleMenu
 * scene set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Misc;
using PrivaLix.Scene;
using RobotLegionLib.Sound;

namespace RobotLegionLib.Scene
{
    public class HelpMenuScene : TutorialScene
    {
        protected override void SetupScanlines()
        {
            // dont need or want the scanlines here, just go straight to black
        }

        protected override void SetupButtonGuide()
        {
            RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(true, false, false);
        }

        /// <summary>
        /// Handles only the cancel button and does not call the base update.
        /// </summary>
        protected override void UpdateActivated(float deltaSeconds)
        {
            if(BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuCancel"))
            {
                SoundSystem.Play(SoundDefs.menu_cancel);
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("TitleMenu");
            }
        }
    }
}
