/*
 * Shows a game's title, a tagline and a cross-fading slideshow of four screenshots until the
 * player cancels back to the title menu. OnActivated builds the text and screenshot sprites, all
 * screenshots transparent, and selects the first. UpdateActivated fades the current screenshot in
 * and the previous one out, advancing every four seconds and wrapping after the last. The
 * screenshot textures are named from the asset base followed by 0 to 3.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Scene;
using PrivaLix.Sprite;
using PrivaLix.Spatial;
using System.Collections.Generic;

using RobotLegionLib.Sound;

namespace RobotLegionLib.Scene
{
    public class UpsellScene : MenuSceneBase
    {
        private string _gameTitle;
        private string _upsellAssetBase;

        private int _currentScreenshotIndex = 0;
        private SpriteRenderingData _prevScreenshot;
        private SpriteRenderingData _currentScreenshot;
        private List<SpriteRenderingData> _screenshots;

        private float _changeScreenshotTimer;

        public UpsellScene(string gameTitle, string upsellAssetBase)
        {
            _gameTitle = gameTitle;
            _upsellAssetBase = upsellAssetBase;
        }

        protected override void OnActivated()
        {
            // we use upsell audio for versus and rescue legion. could be made generic
            SoundSystem.Play((_upsellAssetBase == "RL") ? SoundDefs.upsell_legion : SoundDefs.upsell_versus);
            CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont"), _gameTitle,
                new Vector2(0.0f, -275.0f), 0.55f, Color.White, Vector2.One * 2.0f);
            CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/MenuButtonFont"), "Available Now on Xbox Live Indie Games!",
                new Vector2(0.0f, -225.0f), 0.55f, Color.White, Vector2.One * 2.0f);

            // Sprites are named from the asset base plus an index, "RL0" to "RL3" for base "RL".
            // All share one position and start transparent, so only the fading makes them visible.
            _screenshots = new List<SpriteRenderingData>(4);
            for (int a = 0; a < 4; ++a)
            {
                _screenshots.Add(CreateHudSprite(_upsellAssetBase + a.ToString(), new Vector2(0.0f, 25.0f), 0.65f));
                _screenshots[a].SpriteColor = Color.Transparent;
            }
            // Runs before the base activation. _currentScreenshot is still null here, so
            // _prevScreenshot becomes null.
            SetCurrentScreenshot(0);

            base.OnActivated();

            RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0.0f;
            SetupButtonGuide();
        }

        /// <summary>
        /// Wraps any index at or past the count back to 0, so 4 becomes 0. The outgoing screenshot
        /// is kept as previous so it can fade out.
        /// </summary>
        private void SetCurrentScreenshot(int screenshotIndex)
        {
            _currentScreenshotIndex = screenshotIndex;
            if (_currentScreenshotIndex >= _screenshots.Count)
            {
                _currentScreenshotIndex = 0;
            }

            _prevScreenshot = _currentScreenshot;
            _currentScreenshot = _screenshots[_currentScreenshotIndex];
        }

        protected virtual void SetupButtonGuide()
        {
            RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(true, false, false);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void UpdateActivated(float deltaSeconds)
        {
            // At a rate of 2 per second, a screenshot goes from clear to opaque in about 0.5 s.
            // All four channels get the same value, so colour and alpha rise together.
            if (_currentScreenshot.SpriteColor.A < 255)
            {
                float newAlpha = (_currentScreenshot.SpriteColor.A / 255.0f);
                newAlpha = MathHelper.Clamp(newAlpha + 2.0f * deltaSeconds, 0.0f, 1.0f);
                _currentScreenshot.SpriteColor = new Color(newAlpha, newAlpha, newAlpha, newAlpha);
            }
            // Fade-out runs at 0.5 per second and takes about 2 s, so the old image overlaps the
            // new one.
            if (_prevScreenshot != null && _prevScreenshot.SpriteColor.A > 0)
            {
                float newAlpha = (_prevScreenshot.SpriteColor.A / 255.0f);
                newAlpha = MathHelper.Clamp(newAlpha - 0.5f * deltaSeconds, 0.0f, 1.0f);
                _prevScreenshot.SpriteColor = new Color(newAlpha, newAlpha, newAlpha, newAlpha);
            }

            // Every 4 s the next screenshot becomes current, so with four images the loop repeats
            // every 16 s.
            _changeScreenshotTimer += deltaSeconds;
            if (_changeScreenshotTimer >= 4.0f)
            {
                SetCurrentScreenshot(_currentScreenshotIndex + 1);
                _changeScreenshotTimer = 0.0f;
            }


            // Cancel plays the cancel sound and leaves for the TitleMenu scene set at any point in
            // the slideshow.
            if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuCancel"))
            {
                SoundSystem.Play(SoundDefs.menu_cancel);
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("TitleMenu");
            }
        }
    }
}
