/*
 * Title menu. It builds a frame and a vertical list of buttons, whose count depends on whether the
 * save data shows an earlier game, and routes each choice to a scene set. Activation is held until
 * the fader stops and then the profile's save data has been read, no gamer is current, or the
 * scene reports an error. Starting a new game over existing progress first goes through a
 * confirmation; on a first play it resets the save data and goes straight to the tutorial.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix;
using PrivaLix.Misc;
using PrivaLix.Scene;
using PrivaLix.Menu;
#endregion

namespace RobotLegionLib.Scene
{
	/// <summary>
	/// TitleMenuScene
	/// The title menu shown when the game starts
	/// </summary>
	public class TitleMenuScene : MenuSceneBase
	{
		public TitleMenuScene()
			: base()
		{
            _hasActivationTransition = true;
            _hasDeactivationTransition = true;
		}

		protected override void OnActivated()
		{
			// The size estimated from "Start New Game" is used for every button.
			Vector2 buttonSize = EstimateButtonSize("Start New Game", new Vector2(40.0f, 20.0f));

            RobotGlobals.SetVideoFile("Video/135_HD_Background5_02");

			RobotGlobals.EnterMenus();

			CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont"), "Welcome to Robot Legions", new Vector2(0.0f, -275.0f), 0.55f, Color.White, Vector2.One*2);
			
			CreateFrameSprite("MenuFrame", Vector2.Zero, new Vector2(550.0f, 480.0f), 0.6f);
            int buttonIndex = 0;
            // A first play leaves out Continue Game, giving four buttons instead of five.
            int maxButtonIndex = RobotGlobals.SaveData.IsFirstPlay() ? 4 : 5;
            CreateMenuActor("TitleMenu", maxButtonIndex);

            if (!RobotGlobals.SaveData.IsFirstPlay())
            {
                // buttonIndex++ gives each added button the next slot, so Continue, when present,
                // takes slot 0 and pushes the others down one slot.
                AddMenuButton("Continue Game", "Play", this.MenuItemPosition(buttonIndex++, maxButtonIndex), buttonSize);
            }
            AddMenuButton("Start New Game", "PlayFirst", this.MenuItemPosition(buttonIndex++, maxButtonIndex), buttonSize);
			AddMenuButton("Options", "Options", this.MenuItemPosition(buttonIndex++, maxButtonIndex), buttonSize);
			AddMenuButton("Credits", "Credits", this.MenuItemPosition(buttonIndex++, maxButtonIndex), buttonSize);
			AddMenuButton("Exit Game", "Exit", this.MenuItemPosition(buttonIndex++, maxButtonIndex), buttonSize);

			RobotGlobals.SetScreenShader(ScreenShader.Standard);
			RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0.0f;

			base.OnActivated();
		}

        /// <summary>
        /// Slots are 75 units apart and start 50 units higher when there are five buttons. Four
        /// buttons sit at y -100, -25, 50 and 125; five sit at -150, -75, 0, 75 and 150.
        /// </summary>
        private Vector2 MenuItemPosition(int index, int maxIndex)
        {
            Vector2 basePosition =  new Vector2(0.0f, maxIndex == 4 ? -100.0f : -150.0f);
            return basePosition + new Vector2(0.0f, 75.0f) * (float)index;
        }

		protected override bool IsActivatingDone(float deltaSeconds)
		{
            // Activation finishes only once the fader has stopped and one of three things holds:
            // the save read is complete, there is no current gamer, or IsInError reports an error.
            return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning && (CurrentProfileHandler.SaveDataReadComplete || CurrentProfileHandler.CurrentGamer == null || IsInError());
		}

        protected override bool IsDeactivatingDone(float deltaSeconds)
        {
            return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

		protected override bool OnBackButtonPressed()
		{
			base.OnBackButtonPressed();

            // Back from the title menu goes to the ConfirmGotoTitle scene set rather than leaving
            // directly.
            BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("ConfirmGotoTitle");

			return true;
		}

		protected override void OnDecisionDelegate(MenuItem chosenItem)
		{
			base.OnDecisionDelegate(chosenItem);

			if (chosenItem.Payload == "Play")
			{
                // If level 1 is still uncleared, Continue skips the main menu and fades out into
                // the level 1 intro; otherwise it goes to the main menu, which offers the level
                // choice.
                if (RobotGlobals.SaveData.GetFirstUnclearedLevel() == 1)
                {
                    RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
                    RobotGlobals.InGameMain.SelectedLevel = RobotGlobals.SaveData.GetFirstUnclearedLevel();
                    BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("LevelIntro");
                }
                else
                {
                    BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("MainMenu");
                }
			}
            else if (chosenItem.Payload == "PlayFirst")
            {
                // When progress already exists, a new game needs confirmation before anything is
                // reset.
                if (!RobotGlobals.SaveData.IsFirstPlay())
                {
                    BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("ConfirmNewGame");
                }
                else
                {

                    RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
                    // The save data is reset before the level is read, so the selected level is
                    // the first uncleared level of the fresh data.
                    CurrentProfileHandler.ResetSaveData();
                    RobotGlobals.InGameMain.SelectedLevel = RobotGlobals.SaveData.GetFirstUnclearedLevel();
                    BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("Tutorial");
                }
            }
			else if (chosenItem.Payload == "Options")
			{
				BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("OptionMenu");
			}
			else if (chosenItem.Payload == "Credits")
			{
				BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("CreditsMenu");
			}
			else if (chosenItem.Payload == "Exit")
			{
                // Exit also goes through a confirmation scene set.
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("ConfirmExit");
			}
		}
	}
}
