/*
 * Plays the pre-level intro. On activation it builds a face, mirrored top and bottom borders, and
 * a "Level N" caption with a black shadow copy, each starting at x 1600 and driven by a named
 * behavior. It then hides the button guide and fades the screen in. After 5.5 seconds in the
 * activated state it hands off to the in-game scene set, and a trial player at level 10 or beyond
 * is sent to the purchase confirmation instead.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PrivaLix.Scene;
using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Misc;
using PrivaLix;
using RobotLegionLib;
#endregion

namespace RobotLegionLib.Scene
{
    /// <summary>
    /// LevelIntroScene
    /// Plays the animated intro shown before a level starts
    /// </summary>
    public class LevelIntroScene : MenuSceneBase
    {
        protected override void OnActivated()
        {
			Sound.SoundSystem.Play(Sound.SoundDefs.music_action);

            CreateHudSprite("ScanLines", Vector2.Zero, 0.94f);
            SpriteRenderingData levelFaceSpriteData = CreateHudSprite("LevelIntroFace", Vector2.Zero, 0.55f, SpatialItemType.Dynamic);
            SpriteRenderingData topBorderSpriteData = CreateHudSprite("LevelIntroBorder", Vector2.Zero, 0.55f, SpatialItemType.Dynamic);
            // Stretches the border horizontally to span 1280 units, whatever the texture width;
            // for example, a 64-wide texture gets an X scale of 20.
            topBorderSpriteData.Scale = new Vector2(1280.0f / topBorderSpriteData.Size.X, 1.0f);

            // The same texture is reused for the bottom border, flipped vertically and given the
            // same scale, so the two borders sit above (y -245) and below (y -55) the face at y
            // -150.
            SpriteRenderingData bottomBorderSpriteData = CreateHudSprite("LevelIntroBorder", Vector2.Zero, 0.55f, SpatialItemType.Dynamic);
            bottomBorderSpriteData.Scale = topBorderSpriteData.Scale;
            bottomBorderSpriteData.SpriteEffect = SpriteEffects.FlipVertically;
            SpriteRenderingData nameText = CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/LevelIntroFont"), "Level " + RobotGlobals.InGameMain.SelectedLevel, Vector2.Zero, 0.5f, SpatialItemType.Dynamic, Color.White);
            // This is a black copy of the caption using 0.5001 instead of 0.5, and it is placed 3
            // units lower (y -47 against -50) below, where it serves as the caption's shadow.
            SpriteRenderingData nameShadowText = CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/LevelIntroFont"), "Level " + RobotGlobals.InGameMain.SelectedLevel, Vector2.Zero, 0.5001f, SpatialItemType.Dynamic, Color.Black);

            // The face uses a LevelIntroMainActor rather than the generic animated actor that the
            // other pieces use.
            CreateLevelIntroActor(levelFaceSpriteData, new Vector2(1600, -150.0f), "LevelIntroFaceBehavior", Color.White, true);
            CreateAnimatedSpriteActor(topBorderSpriteData, new Vector2(1600, -245), "LevelIntroTopBorderBehavior");
            CreateAnimatedSpriteActor(bottomBorderSpriteData, new Vector2(1600, -55), "LevelIntroBottomBorderBehavior");
            CreateAnimatedSpriteActor(nameText, new Vector2(1600, -50), "LevelIntroNameBehavior");
            CreateAnimatedSpriteActor(nameShadowText, new Vector2(1600, -47), "LevelIntroNameShadowBehavior", Color.Black, true);

            //Base stuffs after centric pieces
            base.OnActivated();

            RobotGlobals.SetScreenShader(ScreenShader.Standard);
            // The button guide is kept hidden for the whole intro.
            RobotGlobals.GlobalScene.ButtonGuide.Hide();
            RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0.0f;
        }

        /// <summary>
        /// Follows the same setup path as the other animated pieces, but passes a
        /// LevelIntroMainActor instance to SetupAnimatedSpriteActor.
        /// </summary>
        protected void CreateLevelIntroActor(SpriteRenderingData spriteData, Vector2 position, string behaviorName, Color spriteColor, bool visibility)
        {
            LevelIntroMainActor introActor = new LevelIntroMainActor();

            SetupAnimatedSpriteActor(introActor, spriteData, position, behaviorName, spriteColor, visibility);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void UpdateActivated(float deltaSeconds)
        {
            //If, we're in demo mode and player is trying to progress past level #10, bail
            if (CurrentProfileHandler.IsTrialMode() && RobotGlobals.InGameMain.SelectedLevel >= 10)
            {
                // Trial players at level 10 or above are sent to the purchase confirmation scene
                // set.
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("ConfirmPurchaseGame");
            }

            // SecondsInCurrentState comes from the base class; after 5.5 seconds the intro ends
            // and the level scene set starts.
            if (SecondsInCurrentState > 5.5f)
            {
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("InGame");
            }
        }


        public LevelIntroScene()
            : base()
        {
        }
    }
}
