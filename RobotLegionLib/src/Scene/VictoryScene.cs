/*
 * End-level scene, built with true for its base flag, that switches the screen to the sepia shader
 * after the base activation has run and back to the standard shader after the base deactivation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using PrivaLix;
using RobotLegionLib.Sound;
using PrivaLix.Menu;

namespace RobotLegionLib.Scene
{
    public class VictoryScene : EndLevelScene
    {
        #region Constructor

        public VictoryScene() : base(true)
        {
        }

        #endregion // Constructor

        #region MenuSceneBase Implementation
    
        protected override void OnActivated()
        {
            base.OnActivated();
            RobotGlobals.SetScreenShader(ScreenShader.Sepia);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // The sepia shader belongs to this screen alone.
            RobotGlobals.SetScreenShader(ScreenShader.Standard);
        }

        #endregion // MenuSceneBase Implementation
    }
}
