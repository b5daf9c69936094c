/*
 * Builds the end-of-level screen: a Victory or Defeat title, a frame listing collected cash, an
 * optional cash bonus, the outcome multiplier and total earnings, and a three-button menu. The
 * buttons advance or retry, open upgrades, or return to the main menu. Everything is created in
 * OnActivated before the base activation runs. Choosing a button switches the scene set, fading to
 * black first for all but Upgrades, and deactivation finishes only when the shared screen fader
 * stops moving. LoseScene reuses the screen for defeats, renaming the first button to Retry and
 * showing it in grayscale.
 */
using System;
using PrivaLix.Menu;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using PrivaLix.Spatial;
using PrivaLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RobotLegionLib.Scene
{
    public class EndLevelScene : MenuSceneBase
    {
        private const string COUNTER_DIGIT = "Digit";

        /// <summary>
        /// Chooses the title, the multiplier text and the flag passed to GetTotalEarnings.
        /// </summary>
        private bool _isVictory;

        public EndLevelScene(bool isVictory)
        {
            _isVictory = isVictory;
            // Makes deactivation wait on IsDeactivatingDone, which watches the screen fader.
            _hasDeactivationTransition = true;
        }

        protected override void OnActivated()
        {
            RobotGlobals.InGameMain.HideHud();

            SpriteFont font = RobotGlobals.FontCache.GetSpriteFont("Menu/EndLevelStatFont");
            Vector2 buttonEstimationSize = EstimateButtonSize("Level Select", new Vector2(40f, 20f));

            CreateCounterTexture(font, COUNTER_DIGIT);

            //
            //Main Frame
            //
            Vector2 globalPos = new Vector2(0f, -165f);
            CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont"), (_isVictory ? "Victory!" : "Defeat..."), globalPos + new Vector2(0f, -85f), 0.55f, Color.White, Vector2.One * 2.0f);

            CreateFrameSprite("MenuFrame", globalPos, new Vector2(600f, 240f), 0.6f);

            //
            //Left Column
            //
            bool isCashBonusEnabled = RobotGlobals.InGameMain.SessionStats.CashBonusFactor > 0f;
            // Each row moves down 40 units before it is used. With a cash bonus the rows sit at
            // -25, 15, 55 and 95 from the frame centre; without one, at -15, 25 and 65.
            float leftPosY = isCashBonusEnabled ? -65f : -55f;
            SpriteRenderingData mount = CreateTextSprite(font, "Money Earned: ", globalPos + new Vector2(0f, (leftPosY += 40f)), 0.55f, Color.White, Vector2.One);
            // Labels put their right edge at x = 0 and values put their left edge there, so the
            // two columns meet at the frame's centre line. The first mounted sprite gets the same
            // origin so it stays aligned with its parent.
            mount.NormalizedOrigin = new Vector2(1f, 0.5f);
            mount.GetMount(0).Sprite.NormalizedOrigin = new Vector2(1f, 0.5f);

            if (isCashBonusEnabled)
            {
                mount = CreateTextSprite(font, "Cash Bonus: ", globalPos + new Vector2(0f, (leftPosY += 40f)), 0.55f, Color.White, Vector2.One);
                mount.NormalizedOrigin = new Vector2(1f, 0.5f);
                mount.GetMount(0).Sprite.NormalizedOrigin = new Vector2(1f, 0.5f);
            }

            mount = CreateTextSprite(font, "Victory Bonus: ", globalPos + new Vector2(0f, (leftPosY += 40f)), 0.55f, Color.White, Vector2.One);
            mount.NormalizedOrigin = new Vector2(1f, 0.5f);
            mount.GetMount(0).Sprite.NormalizedOrigin = new Vector2(1f, 0.5f);

            mount = CreateTextSprite(font, "Total Earnings: ", globalPos + new Vector2(0f, (leftPosY += 40f)), 0.55f, Color.White, Vector2.One);
            mount.NormalizedOrigin = new Vector2(1f, 0.5f);
            mount.GetMount(0).Sprite.NormalizedOrigin = new Vector2(1f, 0.5f);

            //
            //Left Column Values
            //
            int sessionCash = RobotGlobals.InGameMain.SessionStats.CollectedCash;
            int cashTotalEarnings = RobotGlobals.InGameMain.SessionStats.GetTotalEarnings(_isVictory);
            // Reset so that each value lands on the same row as its label.
            leftPosY = isCashBonusEnabled ? -65f : -55f;

            mount = CreateTextSprite(font, sessionCash.ToString(), globalPos + new Vector2(0f, (leftPosY += 40f)), 0.55f, Color.White, Vector2.One);
            mount.NormalizedOrigin = new Vector2(0f, 0.5f);
            mount.GetMount(0).Sprite.NormalizedOrigin = new Vector2(0f, 0.5f);

            if (isCashBonusEnabled)
            {
                mount = CreateTextSprite(font, GetCashBonusString(), globalPos + new Vector2(0f, (leftPosY += 40f)), 0.55f, Color.White, Vector2.One);
                mount.NormalizedOrigin = new Vector2(0f, 0.5f);
                mount.GetMount(0).Sprite.NormalizedOrigin = new Vector2(0f, 0.5f);
            }

            // This is display text only; the earnings figure comes from GetTotalEarnings, not from
            // this string.
            mount = CreateTextSprite(font, GetVictoryModifierString(), globalPos + new Vector2(0f, (leftPosY += 40f)), 0.55f, Color.White, Vector2.One);
            mount.NormalizedOrigin = new Vector2(0f, 0.5f);
            mount.GetMount(0).Sprite.NormalizedOrigin = new Vector2(0f, 0.5f);

            mount = CreateTextSprite(font, cashTotalEarnings.ToString(), globalPos + new Vector2(0f, (leftPosY += 40f)), 0.55f, Color.White, Vector2.One);
            mount.NormalizedOrigin = new Vector2(0f, 0.5f);
            mount.GetMount(0).Sprite.NormalizedOrigin = new Vector2(0f, 0.5f);

            //
            //Action Menu
            //
            globalPos = new Vector2(0f, 100f);

            CreateFrameSprite("MenuFrame", globalPos, new Vector2(450f, 240f), 0.6f);

            // The menu is sized for the three buttons added next, whose second arguments match the
            // payload strings tested in OnDecisionDelegate.
            CreateMenuActor("EndLevelMenu", 3);
            // LoseScene overrides these so the first button retries instead of advancing.
            AddMenuButton(GetLevelButtonTitle(), GetLevelButtonLabel(), globalPos + new Vector2(0f, -75f), buttonEstimationSize);
            AddMenuButton("Upgrades", "Upgrades", globalPos + new Vector2(0f, 0f), buttonEstimationSize);
            AddMenuButton("Main Menu", "MainMenu", globalPos + new Vector2(0f, 75f), buttonEstimationSize);

            // Base activation runs only after all sprites and buttons exist.
            base.OnActivated();

            RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(false, true, true);
        }

        private string GetVictoryModifierString()
        {
            if (!_isVictory)
            {
                // A defeat shows x0.5 whatever the hit count; a win shows Perfect only with zero
                // hits.
                return "Lose x0.5";
            }

            int hitCount = RobotGlobals.InGameMain.SessionStats.HitsTaken;
            if (hitCount != 0)
            {
                return "Normal x1";
            }
            return "Perfect x1.5";
        }

        private string GetCashBonusString()
        {
            // Example: a bonus of 120 at factor 0.25 reads 120 (+25%).
            return RobotGlobals.InGameMain.SessionStats.CashBonus + " (+" + (RobotGlobals.InGameMain.SessionStats.CashBonusFactor * 100f).ToString() + "%)";
        }

        protected virtual string GetLevelButtonTitle()
        {
            return "Next Level";
        }

        protected virtual string GetLevelButtonLabel()
        {
            return "NextLevel";
        }

        protected override bool IsDeactivatingDone(float deltaSeconds)
        {
            // Deactivation completes once the fader reaches its target, so a fade started by a
            // menu choice plays out before the scene leaves.
            return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
        }

        protected override void OnDecisionDelegate(PrivaLix.Menu.MenuItem chosenItem)
        {
            base.OnDecisionDelegate(chosenItem);

            if (chosenItem.Payload == "NextLevel")
            {
                // Fading to opaque before switching covers the change; Upgrades switches without a
                // fade.
                RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("NextLevel");
            }
            else if (chosenItem.Payload == "Retry")
            {
                RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("RetryLevel");
            }
            else if (chosenItem.Payload == "Upgrades")
            {
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("UpgradesInGame");
            }
            else if (chosenItem.Payload == "MainMenu")
            {
                RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("MainMenu");
            }
        }
    }

    public class LoseScene : EndLevelScene
    {
        public LoseScene()
            : base(false)
        {
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Applied after the base has built the screen.
            RobotGlobals.SetScreenShader(ScreenShader.Grayscale);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // The grayscale shader belongs to this screen alone.
            RobotGlobals.SetScreenShader(ScreenShader.Standard);
        }

        protected override string GetLevelButtonTitle()
        {
            return "Retry Level";
        }

        protected override string GetLevelButtonLabel()
        {
            return "Retry";
        }
    }
}
