/*
 * Acts as a pause between scenes. Loading sets the screen fader's target alpha to 1 and counts as
 * complete once the fader stops transitioning. After more than one second active, it switches to
 * the LevelIntro scene set, first advancing the selected level when built with true.
 */
using PrivaLix.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PrivaLix;

namespace RobotLegionLib.Scene
{
    public class NextLevelScene : GameScene
    {
        private bool _bGoToNextLevel;

        public NextLevelScene(bool bGoToNext)
        {
            _bGoToNextLevel = bGoToNext;
        }

        #region Loading step and unloading step
        protected override void StartLoading()
        {
            RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
        }

        protected override bool IsLoadingComplete()
        {
            return !(RobotGlobals.GlobalScene.ScreenFader.IsTransitioning);
        }

        protected override void StartUnloading()
        {
        }

        protected override bool IsUnloadingComplete()
        {
            return true;
        }
        #endregion

        protected override void OnActivated()
        {
            base.OnActivated();
        }
        protected override void UpdateActivated(float deltaSeconds)
        {
            // SecondsInCurrentState is checked every frame, so the switch happens on the first
            // frame past one second.
            if (SecondsInCurrentState > 1)
            {
                string nextSceneSetName = "LevelIntro";
                if (_bGoToNextLevel)
                {
                    RobotGlobals.InGameMain.SelectedLevel += 1;
                    // Level 18 is the last: advancing from 18 gives 19, which is set back to 18
                    // and sends play to EndGame instead.
                    if (RobotGlobals.InGameMain.SelectedLevel > 18) //last level
                    {
                        RobotGlobals.InGameMain.SelectedLevel = 18;
                        nextSceneSetName = "EndGame";
                    }
                }
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet(nextSceneSetName);
            }
        }
    }
}
