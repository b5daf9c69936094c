/*
 * Builds a static credits screen on activation: a title above a large frame, centred text lines in
 * two fonts placed relative to a shared origin, and then the button guide. While active it watches
 * only the main controller's MenuCancel button, which plays the undo cue and returns to the
 * TitleMenu scene set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using PrivaLix;
using RobotLegionLib.Menu;
using RobotLegionLib.Sound;

namespace RobotLegionLib.Scene
{
    public class CreditsMenuScene : MenuSceneBase
    {
        #region MenuSceneBase Implementation

        protected override void OnActivated()
        {
            // Draw the title
            SpriteFont titleFont = RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont");
            // At y = -275 the title sits above the frame, which is 440 tall around the centre and
            // so spans -220 to 220.
            CreateTextSprite(titleFont, "Credits", new Vector2(0, -275), 0.55f, Color.White, Vector2.One*2);

            // Draw a frame around the whole thing
            CreateFrameSprite("MenuFrame", Vector2.Zero, new Vector2(650,440), 0.60f);

            // Prepare two fonts so we don't constantly change them
            SpriteFont geekFont = RobotGlobals.FontCache.GetSpriteFont("Menu/CreditsBigFont");
            SpriteFont normalFont = RobotGlobals.FontCache.GetSpriteFont("Menu/LevelDetailBodyFont");

            // Engineering credits
            Vector2 menuOrigin = new Vector2(0, 20);
            // Lines are placed from menuOrigin, 20 below the centre, so this line lands at y =
            // -155 and the lowest line at y = 150.
            CreateTextSprite(normalFont, "Game Developed By", menuOrigin + new Vector2(0, -175), 0.55f, Color.White, Vector2.One * 2);
            CreateTextSprite(titleFont, "Northwind Studio", menuOrigin + new Vector2(0, -135), 0.55f, Color.White, Vector2.One * 2);
            CreateTextSprite(normalFont, "http://studio.example/", menuOrigin + new Vector2(0, -100), 0.55f, Color.White, Vector2.One * 2);

            // Audio credits
            CreateTextSprite(normalFont, "Music & Sound By", menuOrigin + new Vector2(0, -25), 0.55f, Color.White, Vector2.One * 2);
            CreateTextSprite(geekFont, "Jordan Vale", menuOrigin + new Vector2(0, 0), 0.55f, Color.White, Vector2.One * 2);
        
            // 360 port credits
            CreateTextSprite(normalFont, "Xbox 360 Version By", menuOrigin + new Vector2(0, 75), 0.55f, Color.White, Vector2.One * 2);
            CreateTextSprite(geekFont, "Casey Rowan", menuOrigin + new Vector2(0, 100), 0.55f, Color.White, Vector2.One * 2);
            CreateTextSprite(normalFont, "http://port.example/", menuOrigin + new Vector2(0, 130), 0.55f, Color.White, Vector2.One * 2);

            base.OnActivated();

            RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(true, false, false);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void UpdateActivated(float deltaSeconds)
        {
            // Checked on every activated frame; no other input leaves this screen.
            if(BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuCancel"))
            {
                RobotLegionLib.Sound.SoundSystem.Play(RobotLegionLib.Sound.SoundDefs.undo);
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("TitleMenu");
            }
        }

        #endregion // MenuSceneBase Implementation
    }
}
