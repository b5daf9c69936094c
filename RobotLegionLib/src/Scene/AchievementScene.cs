/*
 * Menu scene that lists every achievement type as a button in a three-column grid inside a frame
 * titled "Feats". There is nothing to load or unload, so those overrides report done at once.
 * OnActivated builds all sprites before calling the base activation. UpdateActivated watches only
 * for the cancel button, which goes back to the pause menu during a game and to the main menu
 * otherwise.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;

using RobotLegionLib.Sound;

namespace RobotLegionLib.Scene
{
	public class AchievementScene : MenuSceneBase
	{	
		/// <summary>
		/// Creates no assets, so the loading and unloading checks below return true straight away.
		/// </summary>
		protected override void StartLoading()
        {
		}

        protected override bool IsLoadingComplete()
        {
            return true;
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
			Vector2 glassCenter = new Vector2(0, -10);
			SpriteFont sceneTitleFont = RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont");
			CreateTextSprite(
				sceneTitleFont, 
				"Feats", 
				new Vector2(0, -275), 
				0.55f, 
				Color.White,
                Vector2.One);
			CreateFrameSprite("MenuFrame", glassCenter, new Vector2(1100, 490), 0.6f);
			
			// One button per enum value, laid out in enum order.
			Array achievementTypes = EnumUtil.GetValues(typeof(RobotAchievementType));

			// Layout buttons in a grid.
			int BUTTON_COLUMNS = 3;
			Vector2 buttonSize = new Vector2(355.0f, 60.0f);
			Vector2 buttonStep = buttonSize + new Vector2(10, 8);
			// X starts half a grid width left of the frame center, so the three columns are
			// centered horizontally. With a step of (365, 68), X starts at 0 − 365 × 3 × 0.5 =
			// −547.5. For nine types, Y starts at −10 − (68 × 9 / 3) × 0.55 = −122.2, and then
			// −132.2 after the adjustment below.
			Vector2 buttonStartTopLeft = new Vector2(
							glassCenter.X - (buttonStep.X * BUTTON_COLUMNS) * 0.5f,
							glassCenter.Y - (buttonStep.Y * (float)achievementTypes.Length / BUTTON_COLUMNS) * 0.55f);
			buttonStartTopLeft.Y -= 10.0f;	// Compensate for text descenders

            SpriteFont achievementFont = RobotGlobals.FontCache.GetSpriteFont("Menu/AchievementTitleFont");
            SpriteFont achievementDescFont = RobotGlobals.FontCache.GetSpriteFont("Menu/AchievementDescriptionFont");

            for (int typeIndex = 0; typeIndex < achievementTypes.Length; ++typeIndex)
            {
                RobotAchievementType type = (RobotAchievementType)achievementTypes.GetValue(typeIndex);
                string typeStr = type.ToString();

                // Unlocked achievements get the active button frame, and the rest get the normal
                // one.
                string frameName = RobotGlobals.Achievements.IsUnlocked(typeStr) ? "ButtonActiveNormal" : "ButtonNormal";
                string titleStr = RobotGlobals.Achievements.GetTitle(typeStr);
                string descStr = RobotGlobals.Achievements.GetDescription(typeStr);

                // Wrap lines
                descStr = StringUtil.WrapString(achievementDescFont, descStr, buttonSize.X * 0.85f);

				// Each button sits half a step right and one full step down from the cursor, which
				// is offset (182.5, 68) from the cursor.
				FrameSpriteActor achievementItemSprite = CreateFrameSprite(frameName, buttonStartTopLeft + buttonStep * new Vector2(0.5f, 1.0f), buttonSize, 0.55f, true);

                SpriteRenderingData titleSprite = CreateTextSprite(achievementFont, titleStr, Vector2.Zero, 0.5f, SpatialItemType.Dynamic, Color.White, Vector2.One);
                titleSprite.NormalizedOrigin = new Vector2(0.0f, 0.5f);
                titleSprite.GetMount(0).Sprite.NormalizedOrigin = new Vector2(0.0f, 0.5f);
                // Title, description and icon are mounted on the button sprite, so their positions
                // below are offsets from the button and they move with it.
                SpriteMount titleMount = achievementItemSprite.SpriteData.Mount(titleSprite);
                titleMount.Position = new Vector2(-8, -15);

                SpriteRenderingData descSprite = CreateTextSprite(achievementDescFont, descStr, Vector2.Zero, 0.5f, SpatialItemType.Dynamic, Color.White, Vector2.One);
                descSprite.NormalizedOrigin = new Vector2(0.0f, 0);
                descSprite.GetMount(0).Sprite.NormalizedOrigin = new Vector2(0.0f, 0.0f);
                SpriteMount descMount = achievementItemSprite.SpriteData.Mount(descSprite);
                descMount.Position = new Vector2(-8, -7);

                // Create and position the icon
                SpriteRenderingData iconData = CreateHudSprite("Icon_" + typeStr, Vector2.Zero, 0.5f, SpatialItemType.Dynamic);
                SpriteMount iconMount = achievementItemSprite.SpriteData.Mount(iconData);
                iconMount.Position = new Vector2(-9.5f, 0);

                // Advance layout
                buttonStartTopLeft.X += buttonStep.X;
                // After the third column (index 2, 5, 8 …), X returns to the left edge and Y moves
                // down one row.
                if ((typeIndex % BUTTON_COLUMNS) == BUTTON_COLUMNS - 1)
                {
                    buttonStartTopLeft.X = (glassCenter.X - (buttonStep.X * BUTTON_COLUMNS) * 0.5f);
                    buttonStartTopLeft.Y += buttonStep.Y;
                }
            }
			
			// Runs after every sprite exists, so the base activation sees the whole layout.
			base.OnActivated();
			
			RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(true, false, false);
		}
		
		protected override void OnDeactivated()
		{
			base.OnDeactivated();
		}

        /// <summary>
        /// On MenuCancel, plays the undo sound and switches scene set: "Pause" while a game session
        /// is started, "MainMenu" otherwise.
        /// </summary>
        protected override void UpdateActivated(float deltaSeconds)
        {
			if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuCancel"))
			{
				SoundSystem.Play(SoundDefs.undo);
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet(RobotGlobals.InGameMain.IsStarted ? "Pause" : "MainMenu");
			}
        }
	}
}
