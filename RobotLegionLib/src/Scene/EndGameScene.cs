/*
 * Menu scene shown when the game is completed. On activation it builds overlay sprites, header
 * text, eight label and value rows taken from save data and achievements, and a footer. It then
 * fades the screen in and sets the button guide. Each value row also creates a named texture that
 * is recorded and removed from the texture library on deactivation. Rows sit 40 units apart below
 * a fixed anchor, with labels right-aligned and values left-aligned on the same centre line.
 * Pressing MenuConfirm switches to the MainMenu scene set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Scene;
using PrivaLix.Sprite;
using PrivaLix.Spatial;

namespace RobotLegionLib.Scene
{
    /// <summary>
    /// The scene used for the game's completion, where the game reports statistics
    /// to give a little more closure.
    /// </summary>
    public class EndGameScene : MenuSceneBase
    {
        /// <summary>
        /// Names of the textures made for the value texts; rebuilt on each activation and released
        /// in OnDeactivated.
        /// </summary>
        private List<string> _valueTextures;

        #region GameScene Load and Unload Implementation

        protected override void OnActivated()
        {
            // Add some overlay graphics
            CreateHudSprite("TitleBG", new Vector2(0f, 0f), 0.95f);
            CreateHudSprite("ScanLines", Vector2.Zero, 0.94f);

            // Add the title and subtitle
            SpriteFont titleFont = RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont");
            SpriteFont bigBodyFont = RobotGlobals.FontCache.GetSpriteFont("Menu/EndGameBigFont");
            SpriteFont mediumBodyFont = RobotGlobals.FontCache.GetSpriteFont("Menu/EndGameMediumFont");
            SpriteFont bodyFont = RobotGlobals.FontCache.GetSpriteFont("Menu/EndGameSmallFont");

            // Add label and value text boxes
            // Headers
            CreateTextSprite(titleFont, "Congratulations!", new Vector2(0f, -275f), 0.55f,
                Color.White, Vector2.One * 2f);
            CreateTextSprite(bigBodyFont, "You Have Beaten the Game!", new Vector2(0f, -240f), 0.55f,
                Color.White, Vector2.One * 2f);
            // Anchor for the statistics table; the header sits 10 units above it and the rows
            // start 40 units below.
            Vector2 tablePosition = new Vector2(0f, -150f);
            CreateTextSprite(mediumBodyFont, "Your Statistics:", tablePosition - new Vector2(0f, 10f), 0.55f,
                Color.White, Vector2.One * 2f);
            
            // Contents
            _valueTextures = new List<string>(8);
            // Each label uses the index and its value uses index++, so both share one row before
            // the index moves on: row 0 is at y -110, row 1 at -70.
            int tableItemIndex = 0;
            CreateLabelText(bodyFont, "Enemies Killed:", tablePosition + TableItemPos(tableItemIndex));
            CreateValueText(bodyFont, GetEnemiesKilledValue(), tablePosition + TableItemPos(tableItemIndex++));
            CreateLabelText(bodyFont, "Perfect Victories:", tablePosition + TableItemPos(tableItemIndex));
            CreateValueText(bodyFont, GetStageVictoryValue(), tablePosition + TableItemPos(tableItemIndex++));
            CreateLabelText(bodyFont, "Money Collected:", tablePosition + TableItemPos(tableItemIndex));
            CreateValueText(bodyFont, GetMoneyCollectedValue(), tablePosition + TableItemPos(tableItemIndex++));
            CreateLabelText(bodyFont, "Money Spent:", tablePosition + TableItemPos(tableItemIndex));
            CreateValueText(bodyFont, GetMoneySpentValue(), tablePosition + TableItemPos(tableItemIndex++));
            CreateLabelText(bodyFont, "Upgrades Made:", tablePosition + TableItemPos(tableItemIndex));
            CreateValueText(bodyFont, GetUpgradesValue(), tablePosition + TableItemPos(tableItemIndex++));
            CreateLabelText(bodyFont, "Times Hit:", tablePosition + TableItemPos(tableItemIndex));
            CreateValueText(bodyFont, GetTimesHitValue(), tablePosition + TableItemPos(tableItemIndex++));
            CreateLabelText(bodyFont, "Times Killed:", tablePosition + TableItemPos(tableItemIndex));
            CreateValueText(bodyFont, GetTimesKilledValue(), tablePosition + TableItemPos(tableItemIndex++));
            CreateLabelText(bodyFont, "Feats Cleared:", tablePosition + TableItemPos(tableItemIndex));
            CreateValueText(bodyFont, GetFeatValue(), tablePosition + TableItemPos(tableItemIndex++));

            // Add footer
            CreateTextSprite(mediumBodyFont, "Thanks For Playing!",
                tablePosition + TableItemPos(tableItemIndex++) + new Vector2(0f, 10f), 0.55f,
                Color.White, Vector2.One * 2f);

            // Fader target 0 lets the fader clear before the base activation runs.
            RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0f;
            base.OnActivated();

            RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(false, true, false);
        }

        private string GetEnemiesKilledValue()
        {
            return RobotGlobals.SaveData.EnemiesDestroyed.ToString();
        }

        private string GetStageVictoryValue()
        {
            int total = 0;
            // Counts perfect results over a fixed 18 stages, so StageVictory needs at least 18
            // entries.
            for (int i = 0; i < 18; i++)
            {
                if (RobotGlobals.SaveData.StageVictory[i] == StageVictoryType.Perfect) total++;
            }
            return total + " of " + 18;
        }

        private string GetMoneyCollectedValue()
        {
            return RobotGlobals.SaveData.TotalCash.ToString();
        }

        private string GetMoneySpentValue()
        {
            // Spent money is not stored; it is derived as total collected minus current cash.
            return (RobotGlobals.SaveData.TotalCash - RobotGlobals.SaveData.CurrentCash).ToString();
        }

        private string GetUpgradesValue()
        {
            int totalUpgrades = 0;
            int maxUpgrades = 0;
            List<RobotUpgradeData> upgrades = RobotGlobals.SaveData.GetUpgrades();
            for (int i = 0; i < upgrades.Count; i++)
            {
                // Sums current and maximum levels across all upgrades: upgrades at 3 of 5 and 2 of
                // 4 show "5 of 9".
                totalUpgrades += upgrades[i].Level;
                maxUpgrades += upgrades[i].MaxLevel;
            }
            return totalUpgrades + " of " + maxUpgrades;
        }

        private string GetTimesHitValue()
        {
            return RobotGlobals.SaveData.HitsTaken.ToString();
        }

        private string GetTimesKilledValue()
        {
            return RobotGlobals.SaveData.TimesKilled.ToString();
        }

        private string GetFeatValue()
        {
            return RobotGlobals.Achievements.UnlockedCount + " of " + RobotGlobals.Achievements.Count;
        }

        private SpriteRenderingData CreateLabelText(SpriteFont font, string label, Vector2 position)
        {
            // Origin (1, 0.5) anchors the label by its right edge and vertical centre at the row
            // position.
            return CreateLabelText(font, label, position, new Vector2(1f, 0.5f));
        }

        private SpriteRenderingData CreateValueText(SpriteFont font, string value, Vector2 position)
        {
            // The two leading spaces keep the value apart from its label, since both are anchored
            // at the same x.
            string text = "  " + value;
            // The name is recorded so the texture can be removed from the library when the scene
            // deactivates.
            _valueTextures.Add(CreateTextTexture(font, text));
            return CreateLabelText(font, text, position, new Vector2(0f, 0.5f));
        }

        private SpriteRenderingData CreateLabelText(SpriteFont font, string label, Vector2 position, Vector2 normalizedOrigin)
        {
            SpriteRenderingData data = CreateTextSprite(font, label, position, 0.55f, Color.White, Vector2.One * 2f);
            data.NormalizedOrigin = normalizedOrigin;
            // The first mounted sprite gets the same origin so it stays lined up with the main
            // text.
            data.GetMount(0).Sprite.NormalizedOrigin = data.NormalizedOrigin;
            return data;
        }

        private Vector2 TableItemPos(int tableItemIndex)
        {
            // Index 0 maps to (0, 40) and each further row adds 40 downward.
            return new Vector2(0f, 40f) * (tableItemIndex + 1);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Releases every texture the value rows registered during activation.
            for (int i = 0; i < _valueTextures.Count; i++)
            {
                BriririoEngineComponent.Instance.TextureLibrary.RemoveTextureRegion(_valueTextures[i]);
            }
        }

        #endregion

        #region GameScene Update Implementation

        protected override void UpdateActivated(float deltaSeconds)
        {
            // Only a confirm press on the main controller leaves the scene.
            if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuConfirm"))
            {
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("MainMenu");
            }
        }

        #endregion
    }
}
