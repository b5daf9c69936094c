/*
 * Shows the how-to-play screen: a title, a frame and four instruction lines laid out around a
 * center raised by 50 units. Activation then fades the screen in, and the scene moves on to the
 * level intro when the confirm button is pressed. Scanlines and the button guide are set up
 * through virtual methods, so a derived scene can replace them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Input;
using PrivaLix.Actor;
using PrivaLix.Sprite;

using RobotLegionLib.InGame;

namespace RobotLegionLib.Scene
{
	public class TutorialScene : MenuSceneBase
    {
        // Event Handlers
        protected virtual void SetupScanlines()
        {
            this.CreateHudSprite("ScanLines", Vector2.Zero, 0.94f);
        }

        protected virtual void SetupButtonGuide()
        {
            RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(false, true, false);
        }

        protected override void OnActivated()
        {
            SetupScanlines();

            // Every sprite position is given relative to this point, so moving it shifts the whole
            // layout.
            Vector2 relativeCenter = new Vector2(0, -50);

            base.CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont"),
                "How to Play",
                relativeCenter + new Vector2(0, -50),
                0.55f, Color.White, Vector2.One * 2);

            base.CreateFrameSprite("MenuFrame",
                relativeCenter + new Vector2(0, 50),
                new Vector2(640, 280), 0.6f);

            SpriteFont tutorialFont = RobotGlobals.FontCache.GetSpriteFont("Menu/TutorialFont");
            // The instruction lines sit at offsets 5, 55, 105 and 155 from the center, 50 units
            // apart.
            base.CreateTextSprite(tutorialFont, "Use Left Stick to Move",
                relativeCenter + new Vector2(0, 5),
                0.55f, Color.White, Vector2.One);

            base.CreateTextSprite(tutorialFont, "Use Right Stick to Shoot",
                relativeCenter + new Vector2(0, 55),
                0.55f, Color.White, Vector2.One);

            base.CreateTextSprite(tutorialFont, "Destroyed Enemies Drop Cash",
                relativeCenter + new Vector2(0, 105),
                0.55f, Color.White, Vector2.One);

            base.CreateTextSprite(tutorialFont, "Collect Cash to Buy Upgrades",
                relativeCenter + new Vector2(0, 155),
                0.55f, Color.White, Vector2.One);

            base.OnActivated();

            RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0;

            SetupButtonGuide();
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void UpdateActivated(float deltaSeconds)
        {
            // The base update is not called here, and confirm is the only input this scene
            // handles.
            if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(
                RobotGlobals.MainControllerIndex, "MenuConfirm"))
            {
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("LevelIntro");
            }
        }
	}
}
