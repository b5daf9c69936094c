/*
 * Menu shown between levels. On activation it starts the menu music and background video, draws a
 * title and a frame, and builds a four-item menu whose payload strings pick the next scene set.
 * Choosing "Next Level" sets the selected level to the first uncleared one and fades out before
 * the level intro; the other items switch scene sets directly, and Back returns to the title menu.
 * Deactivation is held until the screen fader stops transitioning.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Misc;
using PrivaLix.Scene;
using PrivaLix.Menu;
using RobotLegionLib.InGame;
#endregion

namespace RobotLegionLib.Scene
{
	/// <summary>
	/// MainMenuScene
	/// The main menu shown between levels
	/// </summary>
	public class MainMenuScene : MenuSceneBase
	{
		public MainMenuScene()
			: base()
		{
			// Only deactivation is marked as having a transition here.
			_hasDeactivationTransition = true;
		}

		protected override void OnActivated()
		{
            Sound.SoundSystem.Play(Sound.SoundDefs.music_menu);

			// One size, estimated from the "Level Select" label, is used for all four buttons so
			// that they match.
			Vector2 buttonSize = EstimateButtonSize("Level Select", new Vector2(40.0f, 20.0f));

            RobotGlobals.SetVideoFile("Video/135_HD_Background5_02");

			RobotGlobals.EnterMenus();

			CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont"), "Main Menu", new Vector2(0.0f, -275.0f), 0.55f, Color.White, Vector2.One * 2);

            CreateFrameSprite("MenuFrame", Vector2.Zero, new Vector2(450.0f, 480.0f), 0.6f);
            // The menu is sized for the four buttons added below, which are spaced 75 units apart
            // from y -100 to 125.
            CreateMenuActor("TitleMenu", 4);
			AddMenuButton("Next Level", "NextStage", new Vector2(0.0f, -100.0f), buttonSize);
            AddMenuButton("Upgrades", "Upgrades", new Vector2(0.0f, -25.0f), buttonSize);
			AddMenuButton("Level Select", "LevelSelect", new Vector2(0.0f, 50.0f), buttonSize);
            AddMenuButton("Feats", "Achievements", new Vector2(0.0f, 125.0f), buttonSize);

			RobotGlobals.SetScreenShader(ScreenShader.Standard);
			// Fades the screen in.
			RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0.0f;
			base.OnActivated();
		}

        protected override bool IsDeactivatingDone(float deltaSeconds)
        {
            return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void OnDecisionDelegate(MenuItem chosenItem)
        {
            base.OnDecisionDelegate(chosenItem);

            // These payload strings must match the ones passed to AddMenuButton in OnActivated.
            if (chosenItem.Payload == "NextStage")
            {
                RobotGlobals.InGameMain.SelectedLevel = RobotGlobals.SaveData.GetFirstUnclearedLevel();
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("LevelIntro");
                // Only this branch sets the fader target to fully opaque, so the screen fades out
                // into the level intro.
                RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
            }
			else if(chosenItem.Payload == "LevelSelect")
			{
				BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("LevelSelect");
			}
            else if (chosenItem.Payload == "Upgrades")
            {
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("Upgrades");
            }
            else if (chosenItem.Payload == "Achievements")
            {
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("Achievements");
            }
        }

		protected override bool OnBackButtonPressed()
		{
			base.OnBackButtonPressed();

			BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("TitleMenu");

			return true;
		}
	}
}
