using System;
using PrivaLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PrivaLix.Input;
using RobotLegionLib.InGame;
using RobotLegionLib.Scene;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System.Threading;
using PrivaLix.Debug;
using PrivaLix.Sprite;
using PrivaLix.Spatial;
using Microsoft.Xna.Framework.Content;

namespace RobotLegionLib
{
    /// <summary>
    /// Game-wide objects, such as the font cache and profile handler, are available in this class. Also important variables,
    /// like the random number generator.
    /// This also serves as a central toolbox of important functions.
    /// </summary>
    static public class RobotGlobals
    {
        /// <summary>
        /// Initializes the game-wide objects.
        /// </summary>
        static public void Initialize(TrialModeCounter trialModeCounter)
        {
            _fontCache = new RobotFontCache(BriririoEngineComponent.Instance.Game);
            // Loading fonts up front avoids content loads the first time a menu draws text;
            // repeated paths are already cached.
            PrecacheFonts();

            _inGameMain = new InGameMain();
            _rng = new Random();

            ResetMainControllerIndex();

            _profileHandler = new CurrentProfileHandler(trialModeCounter);
            _achievementManager = new RobotAchievementManager();

            _lowFrequencyMotor = 0;
            _highFrequencyMotor = 0;
        }

        /// <summary>
        /// Main source of randomness.
        /// </summary>
        static public Random RNG
        {
            get { return _rng; }
        }

        /// <summary>
        /// The global scene object.
        /// </summary>
        static public GlobalScene GlobalScene
        {
            get { return _globalScene; }
            set { _globalScene = value; }
        }

        /// <summary>
        /// The current level scene.
        /// </summary>
        static public InGameMain InGameMain
        {
            get { return _inGameMain; }
        }

        /// <summary>
        /// The index of the controller that is "active" at the moment (the person that pressed "start").
        /// </summary>
        static public int MainControllerIndex
        {
            get { return _mainControllerIndex; }
        }

        /// <summary>
        /// The XNA type player index of the main controller, for player-related queries such as
        /// "which button did this guy just press?"
        /// </summary>
        static public PlayerIndex MainPlayerIndex
        {
            get
            {
                // Any index outside 0..3, including the -1 reset value, falls back to
                // PlayerIndex.One so the cast always yields a valid PlayerIndex.
                if (_mainControllerIndex < 0 || _mainControllerIndex > 3)
                    return PlayerIndex.One;

                return (PlayerIndex)_mainControllerIndex;
            }
        }

        /// <summary>
        /// Handles most of the player profile data logic.
        /// </summary>
        static public CurrentProfileHandler ProfileHandler
        {
            get { return _profileHandler; }
        }

        /// <summary>
        /// Player profile and save data.
        /// </summary>
        static public RobotSaveData SaveData
        {
            get { return CurrentProfileHandler.SaveData; }
        }

        /// <summary>
        /// Setup the full set of pre-cached fonts.
        /// </summary>
        static private void PrecacheFonts()
        {
            FontCache.GetSpriteFont("Menu/SceneTitleFont");

            FontCache.GetSpriteFont("Menu/MenuButtonFont");
            FontCache.GetSpriteFont("InGame/InGameFont");
            FontCache.GetSpriteFont("Menu/GuideFont");
            FontCache.GetSpriteFont("Fonts/xboxControllerSpriteFont");
            FontCache.GetSpriteFont("Menu/AchievementTitleFont");
            FontCache.GetSpriteFont("Menu/AchievementDescriptionFont");
            FontCache.GetSpriteFont("Menu/CreditsBigFont");
            FontCache.GetSpriteFont("Menu/LevelDetailBodyFont");
            FontCache.GetSpriteFont("Menu/EndGameBigFont");
            FontCache.GetSpriteFont("Menu/EndGameMediumFont");
            FontCache.GetSpriteFont("Menu/EndGameSmallFont");
            FontCache.GetSpriteFont("Menu/EndLevelStatFont");

            FontCache.GetSpriteFont("Menu/SceneTitleFont");
            FontCache.GetSpriteFont("Menu/FeatAccomplishedFont");
            FontCache.GetSpriteFont("Menu/AchievementDisplayFont");
            FontCache.GetSpriteFont("Menu/LevelDetailHeadingFont");
            FontCache.GetSpriteFont("Menu/LevelDetailBodyFont");
            FontCache.GetSpriteFont("Menu/TitleFont");
            FontCache.GetSpriteFont("Menu/CopyrightFont");
            FontCache.GetSpriteFont("Menu/TutorialFont");
            FontCache.GetSpriteFont("Menu/LevelIntroFont");
        }

        /// <summary>
        /// Options configuration data.
        /// </summary>
        static public RobotOptionData Options
        {
            get { return CurrentProfileHandler.Options; }
        }

        /// <summary>
        /// Font cache for easy access to needed spritefonts.
        /// </summary>
        static public RobotFontCache FontCache
        {
            get { return _fontCache; }
        }

        /// <summary>
        /// The achievement manager controller.
        /// </summary>
        static public RobotAchievementManager Achievements
        {
            get { return _achievementManager; }
        }

        /// <summary>
        /// Sets the index of the current controller.
        /// </summary>
        /// <param name="controllerIndex">Index of the controller.</param>
        static public void SetMainControllerIndex(int controllerIndex)
        {
            _mainControllerIndex = controllerIndex;
        }

        /// <summary>
        /// Resets the current controller to the none state.
        /// </summary>
        static public void ResetMainControllerIndex()
        {
            // -1 marks "no controller chosen"; MainPlayerIndex maps it to PlayerIndex.One.
            SetMainControllerIndex(-1);
        }

        /// <summary>
        /// Set the type of screen shader for the whole game.
        /// </summary>
        /// <param name="shaderType">Type of the shader.</param>
        static public void SetScreenShader(ScreenShader shaderType)
        {
            BriririoEngineComponent.Instance.PostProcessEffect.Shader.Parameters["VignetteIntensity"].SetValue(1.5f);
            // The technique is looked up by the enum's name, so each ScreenShader value must match
            // a technique name in the shader.
            BriririoEngineComponent.Instance.PostProcessEffect.Shader.CurrentTechnique = BriririoEngineComponent.Instance.PostProcessEffect.Shader.Techniques[shaderType.ToString()];
        }

        /// <summary>
        /// Indicate to the engine to START showing the menu background.
        /// </summary>
        static public void EnterMenus()
        {
            // Guarded so repeated calls do not add the background sprites to the HUD twice.
            if (_bgSprite == null && _scanlineSprite == null)
            {
                // Depths 0.95 and 0.94 place the scanlines just above the background, both behind
                // other HUD items.
                _bgSprite = CreateHudSprite(SpatialItemType.Static, "TitleBG", Vector2.Zero, 0.95f);
                _scanlineSprite = CreateHudSprite(SpatialItemType.Static, "ScanLines", Vector2.Zero, 0.94f);
            }

        }

        /// <summary>
        /// Indicate to the engine to STOP showing the menu background.
        /// </summary>
        static public void ExitMenus()
        {
            // Clears the fields so the next EnterMenus recreates the sprites.
            BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_bgSprite);
            BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_scanlineSprite);
            _bgSprite = null;
            _scanlineSprite = null;
        }

        /// <summary>
        /// The platform has no video playback, so no video plays; the menus show the "TitleBG"
        /// texture instead (see EnterMenus).
        /// </summary>
        /// <param name="videoFilename">The filename of the video to play.</param>
        static public void SetVideoFile(string videoFilename)
        {
        }

        static public SpriteRenderingData CreateHudSprite(SpatialItemType itemType, string textureLabel, Vector2 spritePos, float depth)
        {
            SpriteRenderingData spriteData = SpriteRenderingData.Create(itemType, BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(textureLabel), spritePos, 1.0f, depth);
            BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(spriteData);

            return spriteData;
        }

        static public void Update(float deltaSeconds)
        {
            _profileHandler.Update();
            UpdateVibration(deltaSeconds);
        }

        static public void StartVibration(InGameVibrationType vibrationType)
        {
            if (Options.RumbleEnabled)
            {
                switch (vibrationType)
                {
                    case InGameVibrationType.Weak:
                        // Pulses add up, then UpdateVibration clamps to 1; two weak pulses give
                        // 0.8 each motor.
                        _lowFrequencyMotor += 0.4f;
                        _highFrequencyMotor += 0.4f;
                        break;
                    case InGameVibrationType.Strong:
                        _lowFrequencyMotor += 1.0f;
                        _highFrequencyMotor += 1.0f;
                        break;
                }
            }
        }

        static private void UpdateVibration(float deltaSeconds)
        {
            // Decays at 1.0 per second: a strong pulse of 1.0 fades to 0 in one second, a weak 0.4
            // in 0.4 seconds.
            _lowFrequencyMotor = MathHelper.Clamp(_lowFrequencyMotor - VIBRATION_DEGRADE_SPEED * deltaSeconds, 0, 1);
            _highFrequencyMotor = MathHelper.Clamp(_highFrequencyMotor - VIBRATION_DEGRADE_SPEED * deltaSeconds, 0, 1);

            // Called every Update, so rumble always goes to the current main player, or player one
            // when none is chosen.
            GamePad.SetVibration(MainPlayerIndex, _lowFrequencyMotor, _highFrequencyMotor);
        }

        private const float VIBRATION_DEGRADE_SPEED = 1.0f;

        private static int _mainControllerIndex;
        private static InGameMain _inGameMain;
        private static System.Random _rng;
        private static GlobalScene _globalScene;
        private static RobotAchievementManager _achievementManager;

        private static CurrentProfileHandler _profileHandler;

        private static SpriteRenderingData _bgSprite;
        private static SpriteRenderingData _scanlineSprite;
        private static RobotFontCache _fontCache;

        private static float _lowFrequencyMotor;
        private static float _highFrequencyMotor;

    }
}
