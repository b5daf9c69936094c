/*
 * Builds and runs the options menu, where left and right input changes sound and music volume and
 * toggles rumble; the changes are then saved or abandoned. OnActivated draws the title and frame,
 * pre-renders one text texture per volume meter level and per rumble state, and adds the five
 * buttons. It then refreshes the button textures from RobotGlobals.Options. Left and right moves
 * change the shared options at once and swap the selected button's texture through
 * UpdateVolumeMeter or UpdateToggle, with a short cooldown that paces auto-repeat. Apply commits
 * and saves before returning to the title menu, while Back goes to a confirmation scene when
 * uncommitted changes exist.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Sprite;
using PrivaLix.Menu;
using PrivaLix.Input;
using PrivaLix.Misc;

namespace RobotLegionLib.Scene
{
	public class OptionMenuScene : MenuSceneBase
	{
        /// <summary>
        /// Number of meter levels, where index 0 means mute; also the width of the meter in bar
        /// characters.
        /// </summary>
        private const int METER_BAR_COUNT = 20;
        /// <summary>
        /// Volume step for each left or right move, so twenty moves span the range 0 to 1.
        /// </summary>
        private const float VOLUME_CHANGE_INCREMENT = 0.05f;

        /// <summary>
        /// Meter strings and their texture names share an index: entry i shows i bars.
        /// </summary>
        private List<string> _soundMeterTextNames, _musicMeterTextNames;
        private List<string> _soundMeterTextureNames, _musicMeterTextureNames;
        private string _rumbleOnTexture, _rumbleOffTexture;

        private MenuItem _soundMenuItem, _musicMenuItem, _rumbleMenuItem;

        /// <summary>
        /// Cooldown in seconds before another left or right move is accepted; 0 means ready.
        /// </summary>
        private float _horizontalMoveTimer;

		// Construction
        public OptionMenuScene()
        {
        }


        // Event Handlers
        protected override void OnActivated()
        {
            base.CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont"),
                "Options",
                new Vector2(0, -275),
                0.55f, Color.White, Vector2.One * 2);

            base.CreateFrameSprite("MenuFrame",
                Vector2.Zero,
                new Vector2(550, 480),
                0.6f);

            CreateMeterText("Sound", ref _soundMeterTextNames, ref _soundMeterTextureNames);
            CreateMeterText("Music", ref _musicMeterTextNames, ref _musicMeterTextureNames);

            string rumbleOnText = "Rumble [ON]", rumbleOffText = "Rumble [OFF]";
            _rumbleOnTexture = CreateTextTexture(_menuButtonTextFont, rumbleOnText);
            _rumbleOffTexture = CreateTextTexture(_menuButtonTextFont, rumbleOffText);

            Vector2 standardMenuSize = this.EstimateButtonSize("Restore Defaults", new Vector2(40, 20));

            CreateMenuActor("OptionMenu", 5);

            // The starting labels are placeholders; UpdateOptionButtons below swaps in textures
            // for the current option values.
            _soundMenuItem = AddMenuButton(_soundMeterTextNames[_soundMeterTextNames.Count - 1], "SoundVolume", new Vector2(0, -150), standardMenuSize);
            _musicMenuItem = AddMenuButton(_musicMeterTextNames[_musicMeterTextNames.Count - 1], "MusicVolume", new Vector2(0, -75), standardMenuSize);
            _rumbleMenuItem = AddMenuButton(rumbleOnText, "ToggleRumble", new Vector2(0, 0), standardMenuSize);
            AddMenuButton("Restore Defaults", "RestoreDefaults", new Vector2(0, 75), standardMenuSize);
            AddMenuButton("Apply Settings", "ApplySettings", new Vector2(0, 150), standardMenuSize);

            UpdateOptionButtons();

            base.OnActivated();
        }

        private void CreateMeterText(string baseName, ref List<string> textNames, ref List<string> textureNames)
        {
            textNames = new List<string>(METER_BAR_COUNT);
            textureNames = new List<string>(METER_BAR_COUNT);

            for (int i = 0; i < METER_BAR_COUNT; i++)
            {
                // Level 0 reads the base name plus [MUTE]; level i has i bars followed by 20 − i
                // spaces, so level 3 is three '|' and 17 spaces.
                string meterText = baseName + " ";
                if (i == 0)
                {
                    meterText += "[MUTE]";
                }
                else
                {
                    for (int j = 0; j < METER_BAR_COUNT; j++)
                    {
                        meterText += j < i ? '|' : ' ';
                    }
                }

                textNames.Add(meterText);
                // Each string is rendered to a texture once here; the meter later switches
                // textures by name instead of rendering text again.
                textureNames.Add(CreateTextTexture(_menuButtonTextFont, meterText));
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void UpdateActivated(float deltaSeconds)
        {
            base.UpdateActivated(deltaSeconds);

            // Holding a direction repeats a move every 0.125 s, or every 0.35 s on the rumble
            // button; Max keeps the timer at exactly 0, so this equality test succeeds.
            if (_horizontalMoveTimer == 0)
            {
                if (BriririoEngineComponent.Instance.InputMap.IsButtonDown(RobotGlobals.MainControllerIndex, "MenuSelectLeft"))
                {
                    // Left wins when both directions are held.
                    HorizontalMove(true, _menuActor.GetSelectedItem());
                }
                else if (BriririoEngineComponent.Instance.InputMap.IsButtonDown(RobotGlobals.MainControllerIndex, "MenuSelectRight"))
                {
                    HorizontalMove(false, _menuActor.GetSelectedItem());
                }
            }
            else
            {
                _horizontalMoveTimer = MathHelper.Max(0, _horizontalMoveTimer - deltaSeconds);
            }
        }

        private void HorizontalMove(bool bLeft, MenuItem selectedItem)
        {
            _horizontalMoveTimer = 0.125f;
            if (selectedItem.Payload == "SoundVolume")
            {
                // The change goes into the shared options at once; UpdateVolumeMeter clamps only
                // the level that is displayed.
                RobotGlobals.Options.SoundVolume += (bLeft) ? -VOLUME_CHANGE_INCREMENT : VOLUME_CHANGE_INCREMENT;
                UpdateVolumeMeter(selectedItem, _soundMeterTextureNames, RobotGlobals.Options.SoundVolume);
                // Only a sound volume change plays a sample; music volume changes are silent.
                Sound.SoundSystem.Play(Sound.SoundDefs.hero_shoot);
            }
            else if (selectedItem.Payload == "MusicVolume")
            {
                RobotGlobals.Options.MusicVolume += (bLeft) ? -VOLUME_CHANGE_INCREMENT : VOLUME_CHANGE_INCREMENT;
                UpdateVolumeMeter(selectedItem, _musicMeterTextureNames, RobotGlobals.Options.MusicVolume);
            }
            else if (selectedItem.Payload == "ToggleRumble")
            {
                // Longer cooldown on the toggle, and left and right both just invert the flag.
                _horizontalMoveTimer = 0.35f;
                RobotGlobals.Options.RumbleEnabled = (RobotGlobals.Options.RumbleEnabled == false);

                UpdateToggle(selectedItem, _rumbleOnTexture, _rumbleOffTexture, RobotGlobals.Options.RumbleEnabled);
            }
        }

        protected override void OnDecisionDelegate(MenuItem chosenItem)
        {
            base.OnDecisionDelegate(chosenItem);

            if (chosenItem.Payload == "RestoreDefaults")
            {
                // Resets the options and redraws all three option buttons to match.
                RobotGlobals.Options.RestoreDefaults();
                UpdateOptionButtons();
            }
            else if (chosenItem.Payload == "ApplySettings")
            {
                RobotGlobals.Options.CommitValues();
                // The commit runs before the save data is written.
                CurrentProfileHandler.WriteGamerSaveData();

                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("TitleMenu");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            // The next scene depends on whether uncommitted changes remain; the method returns
            // true either way.
            BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet(RobotGlobals.Options.HasPendingCommits() ?
                "ConfirmCancelOptions" : "TitleMenu");

            return true;
        }


        // Private Methods
        private void UpdateOptionButtons()
        {
            UpdateVolumeMeter(_soundMenuItem, _soundMeterTextureNames, RobotGlobals.Options.SoundVolume);

            UpdateVolumeMeter(_musicMenuItem, _musicMeterTextureNames, RobotGlobals.Options.MusicVolume);

            UpdateToggle(_rumbleMenuItem, _rumbleOnTexture, _rumbleOffTexture, RobotGlobals.Options.RumbleEnabled);
        }

        private void UpdateVolumeMeter(MenuItem volumeItem, List<string> textureNames, float volume)
        {
            // Maps volume 0 to 1 onto index 0 to 19 by truncation: 1.0 gives 19, 0.5 gives 9, and
            // 0.05 gives 0, which shows [MUTE].
            int meterIndex = (int)((METER_BAR_COUNT - 1) * MathHelper.Clamp(volume, 0.0f, 1.0f));

            SpriteRenderingData menuItemTextSprite = GetMenuItemTextSprite(volumeItem);
            TextureRegion meterTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(textureNames[meterIndex]);

            menuItemTextSprite.SetTextureRegion(meterTexture);
            // The text sprite and the sprite in its first mount get the same texture.
            menuItemTextSprite.GetMount(0).Sprite.SetTextureRegion(meterTexture);
        }

        private void UpdateToggle(MenuItem toggleItem, string toggleOnTexture, string toggleOffTexture, bool toggleValue)
        {
            SpriteRenderingData menuItemTextSprite = GetMenuItemTextSprite(toggleItem);
            TextureRegion toggleTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(
                toggleValue ? toggleOnTexture : toggleOffTexture);

            menuItemTextSprite.SetTextureRegion(toggleTexture);
            menuItemTextSprite.GetMount(0).Sprite.SetTextureRegion(toggleTexture);
        }

        private SpriteRenderingData GetMenuItemTextSprite(MenuItem sourceItem)
        {
            // Casts the button's display actor to FrameSpriteActor and takes the sprite at its
            // mount slot 8.
            return ((FrameSpriteActor)sourceItem.DisplayActor).SpriteData.GetMount(8).Sprite;
        }
	}
}
