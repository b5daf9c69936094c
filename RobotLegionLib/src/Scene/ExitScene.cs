using Microsoft.Xna.Framework;
using PrivaLix;
using PrivaLix.Scene;

namespace RobotLegionLib.Scene
{
    /// <summary>
    /// An empty scene for Robot Legion, activated when the game exits. This scene will just sit
    /// here forever while we wait for the game to end.
    /// </summary>
    public class ExitScene : GameScene
    {
        public ExitScene() : base()
        {

        }

        #region GameScene Loading, Unloading, and Activation

        protected override void StartLoading()
        {
            // Fades the screen fully to black before the scene counts as loaded.
            RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1f;
        }

        protected override bool IsLoadingComplete()
        {
            return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
        }

        protected override void StartUnloading()
        {

        }

        protected override bool IsUnloadingComplete()
        {
            return true;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
        }

        protected override void UpdateActivated(float deltaSeconds)
        {
            // Waits one second after activation before exiting the game.
            if (SecondsInCurrentState > 1f)
            {
                RobotGlobals.SetVideoFile("");
                BriririoEngineComponent.Instance.Game.Exit();
            }
        }

        #endregion
    }
}
