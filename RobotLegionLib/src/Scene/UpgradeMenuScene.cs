/*
 * Builds an upgrade shop with one button per UpgradeType value, laid out two per row. Each button
 * shows the upgrade's name and icon, a cash icon with a right-aligned price counter, and a row of
 * level indicators. The three lists filled in OnActivated are indexed by the upgrade's integer
 * value, and upgrade data comes from SaveData.GetUpgrades() at that same index, so the enum values
 * must run from 0 to n−1 in that order. Choosing an affordable, unmaxed upgrade spends cash,
 * raises its level, saves, refreshes the display and unlocks achievements. Back leaves for
 * Victory, Lose or MainMenu depending on game state.
 */
using System;
using System.Collections.Generic;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Menu;
using PrivaLix.Misc;
using PrivaLix.Scene;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using RobotLegionLib.Menu;
using RobotLegionLib.Sound;

namespace RobotLegionLib.Scene
{
    public class UpgradeMenuScene : MenuSceneBase
    {
        /// <summary>
        /// One list of level indicators per upgrade, indexed by the upgrade's integer value.
        /// </summary>
        private List<List<SpriteRenderingData>> _upgradeIcons;
        private List<CounterSpriteActor> _priceCounters;
        private List<SpriteMount> _priceIcons;

        protected override void OnActivated()
        {
            Vector2 menuPosition = new Vector2(0, -10);
            SpriteFont titleFont = RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont");
            SpriteFont upgradeFont = RobotGlobals.FontCache.GetSpriteFont("Menu/LevelDetailBodyFont");
            CreateTextSprite(titleFont, "Upgrades", new Vector2(0.0f, -275.0f), 0.55f, Color.White, Vector2.One);
            CreateFrameSprite("MenuFrame", menuPosition, new Vector2(1000, 480), 0.6f);

            Vector2 itemSize = new Vector2(400, 72);
            Vector2 itemSpace = itemSize + new Vector2(80, 30);
            // Start of the two-column grid: with itemSpace (480, 102) this is (−480, −469), and
            // adding itemSpace * (0.5, 3) below puts the first button at (−240, −163).
            Vector2 itemPosition = menuPosition - new Vector2(itemSpace.X * 2 * 0.5f, itemSpace.Y * 9 * 0.5f);
            Enum[] enums = EnumUtil.GetValues(typeof(UpgradeType));
            CreateMenuActor("LevelMenu", enums.Length);
            _verticalMenu = false;
            _menuActor.SetShiftPivotIndex(2);

            CreateCounterTexture(upgradeFont, "Digit");

            _upgradeIcons = new List<List<SpriteRenderingData>>(enums.Length);
            _priceCounters = new List<CounterSpriteActor>(enums.Length);
            _priceIcons = new List<SpriteMount>(enums.Length);

            for (int i = 0; i < enums.Length; i++)
            {
                bool buttonEnabled = IsButtonEnabled((UpgradeType)i);
                UpgradeType upgradeType = (UpgradeType)enums[i];
                // The payload carries the index as text; UpdateMenuItemEnableStates and
                // OnDecisionDelegate parse it back into the UpgradeType.
                MenuItem menuItem = CreateButton(" ", Color.White, i.ToString(), itemPosition + itemSpace * new Vector2(0.5f, 3), itemSize, 0.55f, "UpgradeButtonBehavior");
                MenuFrameSpriteActor frame = menuItem.DisplayActor as MenuFrameSpriteActor;
                frame.ButtonEnabled = buttonEnabled;
                frame.TextureBaseName = buttonEnabled ? "ButtonNormal" : "ButtonDisabled";
                _menuActor.AddMenuItem(menuItem);

                SpriteActor sprite = menuItem.DisplayActor as SpriteActor;

                SpriteRenderingData nameText = CreateTextSprite(_menuButtonTextFont, GetUpgradeName(upgradeType),
                    Vector2.Zero, 0.5f, SpatialItemType.Dynamic, Color.White, Vector2.Zero);
                // The origin sits at the left edge, vertically centered, so the name text extends
                // rightwards from its mount point.
                nameText.NormalizedOrigin = new Vector2(0, 0.5f);

                SpriteMount mount = sprite.SpriteData.Mount(nameText);
                mount.Position = new Vector2(-8.5f, -6);

                SpriteRenderingData iconData = CreateHudSprite(GetUpgradeIconTexture(upgradeType),
                    Vector2.Zero, 0.5f, SpatialItemType.Dynamic);
                mount = sprite.SpriteData.Mount(iconData);
                mount.Position = new Vector2(-9.5f, -6);

                // iconData is reused for each indicator below, so the upgrade icon is kept here as
                // the mount parent of the indicator row.
                SpriteRenderingData priceScope = iconData;

                // price
                SpriteRenderingData priceData = CreateHudSprite("CashIcon",
                    Vector2.Zero, 0.5f, SpatialItemType.Dynamic);
                mount = sprite.SpriteData.Mount(priceData);
                mount.Position = new Vector2(3.75f, 10);
                _priceIcons.Add(mount);

                CounterSpriteActor priceCounter = CreateHudCounter("PriceCounter", Vector2.Zero, 6,
                    GetTextTextureName(upgradeFont, " "), "Digit");
                mount = priceData.Mount(priceCounter.SpriteData);
                mount.Position = new Vector2(6.15f, 0);
                priceCounter.CounterAlignment = CounterSpriteAlignment.Right;
                // Counters are stored in upgrade index order, so UpdateUpgradeIcon and
                // UpdateMenuItemEnableStates can find them.
                _priceCounters.Add(priceCounter);

                float iconSpace = -16;
                int maxLevel = RobotGlobals.SaveData.GetUpgrades()[i].MaxLevel;
                // Indicators are spread over 250 units starting at −16; with maxLevel 5 they sit
                // at −16, 34, 84, 134 and 184.
                float indicatorValue = 250.0f / maxLevel;
                _upgradeIcons.Add(new List<SpriteRenderingData>(maxLevel));

                for (int j = 0; j < maxLevel; j++)
                {
                    iconData = CreateHudSprite("UpgradeIndicatorInactive",
                        Vector2.Zero, 0.5f, SpatialItemType.Dynamic);
                    iconData.NormalizedOrigin = new Vector2(0, 0.5f);
                    mount = priceScope.Mount(iconData);
                    mount.Position = new Vector2(iconSpace, 24);
                    iconSpace += indicatorValue;
                    // The horizontal scale shrinks as levels grow, e.g. maxLevel 5 gives 1 / (0.8
                    // × 4) = 0.3125.
                    iconData.Scale = new Vector2(1.0f / (0.8f * (maxLevel - 1)), 1);
                    _upgradeIcons[i].Add(iconData);
                }

                // Runs after this upgrade's indicator list and price counter exist, since
                // UpdateUpgradeIcon indexes both by the upgrade.
                UpdateUpgradeIcon(menuItem, (UpgradeType)i);
                itemPosition.X += itemSpace.X;
                // After each odd index the right column is filled, so X returns to the left column
                // (−480 before the button offset) and Y moves down one row of 102.
                if (i % 2 == 1)
                {
                    itemPosition.X = menuPosition.X - itemSpace.X * 2 * 0.5f;
                    itemPosition.Y += itemSpace.Y;
                }
            }
            // Runs once all buttons exist, to recolor unaffordable prices and to disable
            // unaffordable or maxed buttons.
            UpdateMenuItemEnableStates();
            base.OnActivated();
        }

        private string GetUpgradeName(UpgradeType upgrade)
        {
            // Only the three multi-word upgrades need spelled-out names; every other value uses
            // its enum identifier.
            switch (upgrade)
            {
                case UpgradeType.RateOfFire:
                    return "Rate of Fire";
                case UpgradeType.CashMagnet:
                    return "Cash Magnet";
                case UpgradeType.CashBonus:
                    return "Cash Bonus";
                default:
                    return upgrade.ToString();
            }
        }

        private string GetUpgradeIconTexture(UpgradeType upgrade)
        {
            // Armor uses the health icon; values not listed fall back to the cash icon.
            switch (upgrade)
            {
                case UpgradeType.Armor:
                    return "UpgradeHealth";
                case UpgradeType.CashBonus:
                    return "UpgradeCash";
                case UpgradeType.CashMagnet:
                    return "UpgradeMagnet";
                case UpgradeType.Damage:
                    return "UpgradeDamage";
                case UpgradeType.Multishot:
                    return "UpgradeMultishot";
                case UpgradeType.RateOfFire:
                    return "UpgradeRof";
                case UpgradeType.Regeneration:
                    return "UpgradeRegeneration";
                case UpgradeType.Speed:
                    return "UpgradeSpeed";
                default:
                    return "UpgradeCash";
            }
        }

        private void UpdateUpgradeIcon(MenuItem chosenItem, UpgradeType upgradeType)
        {
            TextureRegion activeTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("UpgradeIndicatorActive");
            List<SpriteRenderingData> iconGroup = _upgradeIcons[(int)upgradeType];

            // Indicators at indexes below the saved level get the active texture and the others
            // are left untouched, e.g. level 2 lights indicators 0 and 1.
            for (int i = 0; i < iconGroup.Count; i++)
            {
                if (i < RobotGlobals.SaveData.GetUpgrades()[(int)upgradeType].Level)
                    iconGroup[i].SetTextureRegion(activeTexture);
            }

            _priceCounters[(int)upgradeType].SetValue(RobotGlobals.SaveData.GetUpgrades()[(int)upgradeType].Price);
            // Checked after the counter update, so a purchase that reaches the max level hides the
            // cash icon straight away.
            if (IsUpgradeMaxed(upgradeType))
                _priceIcons[(int)upgradeType].Visibility = false;
        }

        private void UpdateMenuItemEnableStates()
        {
            for (int i = 0; i < _menuActor.ItemCount; i++)
            {
                MenuItem menuItem = _menuActor.GetMenuItem(i);
                int index = int.Parse(menuItem.Payload);
                UpgradeType upgradeType = (UpgradeType)index;
                // _priceCounters is indexed by menu position while the type comes from the
                // payload; both equal the loop index set in OnActivated.
                _priceCounters[i].CounterColor = HaveEnoughCash(upgradeType) ? Color.White : Color.Crimson;
                // Buttons are only disabled here, never re-enabled; a maxed button gets
                // ButtonActiveNormal and an unaffordable one gets ButtonDisabled.
                if (IsUpgradeMaxed(upgradeType) || !(HaveEnoughCash(upgradeType)))
                {
                    MenuFrameSpriteActor frame = menuItem.DisplayActor as MenuFrameSpriteActor;
                    frame.ButtonEnabled = false;
                    frame.TextureBaseName = IsUpgradeMaxed(upgradeType) ? "ButtonActiveNormal" : "ButtonDisabled";
                }
            }
        }

        private bool IsButtonEnabled(UpgradeType upgradeType)
        {
            return !(IsUpgradeMaxed(upgradeType)) && HaveEnoughCash(upgradeType);
        }

        private bool IsUpgradeMaxed(UpgradeType upgradeType)
        {
            // Uses >=, so a saved level above MaxLevel also counts as maxed.
            return (RobotGlobals.SaveData.GetUpgrades()[(int)upgradeType].Level >= RobotGlobals.SaveData.GetUpgrades()[(int)upgradeType].MaxLevel);
        }

        private bool HaveEnoughCash(UpgradeType upgradeType)
        {
            return RobotGlobals.SaveData.CurrentCash >= RobotGlobals.SaveData.GetUpgrades()[(int)upgradeType].Price;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void OnDecisionDelegate(MenuItem chosenItem)
        {
            int upgradeIndex = int.Parse(chosenItem.Payload);
            UpgradeType upgradeType = (UpgradeType)upgradeIndex;
            // Cash is checked before the maxed state; failing either one ends the choice without
            // calling the base handler, so nothing else happens.
            if (!(HaveEnoughCash(upgradeType)))
                return;

            if (!(IsUpgradeMaxed(upgradeType)))
            {
                base.OnDecisionDelegate(chosenItem);

                // The price is read before the level rises, so the cash deduction and the EASY_GO
                // progress use the same value.
                int price = RobotGlobals.SaveData.GetUpgrades()[upgradeIndex].Price;
                RobotGlobals.SaveData.CurrentCash -= price;
                RobotGlobals.SaveData.GetUpgrades()[upgradeIndex].Level += 1; // upgrade
                // The purchase is saved right after cash and level change, before any display
                // refresh.
                CurrentProfileHandler.WriteGamerSaveData();
                // The display refreshes in order: indicators and price, then the global cash
                // counter, then the enable states, which depend on the reduced cash.
                UpdateUpgradeIcon(chosenItem, upgradeType);
                RobotGlobals.GlobalScene.ButtonGuide.UpdateCashCounter();
                UpdateMenuItemEnableStates();

                SoundSystem.Play(SoundDefs.upgrade);

                // Achievements
                RobotGlobals.Achievements.Unlock(RobotAchievementType.MECHANIC.ToString());
                RobotGlobals.Achievements.AddProgress(RobotAchievementType.EASY_GO.ToString(), price);

                // Checked after the level increment, so the purchase that reaches MaxLevel unlocks
                // that upgrade's achievement.
                if (IsUpgradeMaxed(upgradeType))
                {
                    switch (upgradeType)
                    {
                        case UpgradeType.Armor:
                            RobotGlobals.Achievements.Unlock(RobotAchievementType.JUGGERNAUT.ToString());
                            break;
                        case UpgradeType.Regeneration:
                            RobotGlobals.Achievements.Unlock(RobotAchievementType.SELF_MAINTENANCE.ToString());
                            break;
                        case UpgradeType.Speed:
                            RobotGlobals.Achievements.Unlock(RobotAchievementType.SPRINTER.ToString());
                            break;
                        case UpgradeType.Damage:
                            RobotGlobals.Achievements.Unlock(RobotAchievementType.HEAVY_WEAPONS.ToString());
                            break;
                        case UpgradeType.RateOfFire:
                            RobotGlobals.Achievements.Unlock(RobotAchievementType.RELENTLESS_FIRE.ToString());
                            break;
                        case UpgradeType.Multishot:
                            RobotGlobals.Achievements.Unlock(RobotAchievementType.BULLETSTORM.ToString());
                            break;
                        case UpgradeType.CashMagnet:
                            RobotGlobals.Achievements.Unlock(RobotAchievementType.MAGNETIZER.ToString());
                            break;
                        case UpgradeType.CashBonus:
                            RobotGlobals.Achievements.Unlock(RobotAchievementType.ECONOMIST.ToString());
                            break;
                    }
                }

                // Counts upgrades bought at least once and upgrades maxed across all types;
                // CRAFTSMAN needs every upgrade above level 0, and ENGINEER needs every upgrade
                // maxed.
                int upgradeCount = 0, maxUpgradeCount = 0;
                Enum[] upgradeTypes = EnumUtil.GetValues(typeof(UpgradeType));
                for (int i = 0; i < upgradeTypes.Length; i++)
                {
                    if (RobotGlobals.SaveData.GetUpgrades()[i].Level > 0)
                        upgradeCount++;

                    if (IsUpgradeMaxed((UpgradeType)i))
                        maxUpgradeCount++;
                }

                if (upgradeCount == upgradeTypes.Length)
                    RobotGlobals.Achievements.Unlock(RobotAchievementType.CRAFTSMAN.ToString());

                if (maxUpgradeCount == upgradeTypes.Length)
                    RobotGlobals.Achievements.Unlock(RobotAchievementType.ENGINEER.ToString());
            }
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // While a game is started, Back goes to Victory or Lose depending on whether the hero
            // is alive, and to MainMenu otherwise.
            BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet(
                    RobotGlobals.InGameMain.IsStarted ? (RobotGlobals.InGameMain.IsHeroAlive() ? "Victory" : "Lose") : "MainMenu");
            return true;
        }
    }
}
