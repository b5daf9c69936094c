/*
 * A static hub for game-wide objects: the font cache, InGameMain, the RNG, the profile handler and
 * the achievements, all built in Initialize, which must run before any accessor or Update. The
 * option properties forward to statics on CurrentProfileHandler. It also manages menu backdrop
 * sprites, post-process shader selection and gamepad rumble. StartVibration adds to two motor
 * levels, and Update decays them, clamps them to 0–1 and sends them to the main player's pad.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PrivaLix;
using PrivaLix.Sprite;
using PrivaLix.Input;
using PrivaLix.Misc;
using PrivaLix.Debug;
using PrivaLix.Spatial;
using RobotLegionLib.InGame;
using RobotLegionLib.Scene;

namespace RobotLegionLib
{
	public static class ItanoGlobals
	{
		const float VIBRATION_DEGRADE_SPEED = 1.0f;

		static int _mainControllerIndex;

		static InGameMain _inGameMain;
		static Random _rng;
		static GlobalScene _globalScene;

		static RobotAchievementManager _achievementManager;
		static CurrentProfileHandler _profileHandler;

		static SpriteRenderingData _bgSprite;
		static SpriteRenderingData _scanlineSprite;

		static RobotFontCache _fontCache;

		static float _lowFrequencyMotor;
		static float _highFrequencyMotor;

		/// <summary>
		/// The fonts are created and cached first, then the game objects, and the controller index
		/// starts at -1 (none chosen). GlobalScene is not set here; it comes through its setter.
		/// </summary>
		public static void Initialize(TrialModeCounter trialModeCounter)
		{
			_fontCache = new RobotFontCache(BriririoEngineComponent.Instance.Game);
			PrecacheFonts();

			_inGameMain = new InGameMain();
			_rng = new Random();

			ResetMainControllerIndex();

			_profileHandler = new CurrentProfileHandler(trialModeCounter);
			
			_achievementManager = new RobotAchievementManager();

			_lowFrequencyMotor = 0;
			_highFrequencyMotor = 0;
		}

		public static Random RNG {
			get { return _rng; }
		}

		public static GlobalScene GlobalScene
		{
			get { return _globalScene; }
			set { _globalScene = value; }
		}

		public static InGameMain InGameMain
		{
			get { return _inGameMain; }
		}

		public static int MainControllerIndex
		{
			get { return _mainControllerIndex; }
		}

		public static PlayerIndex MainPlayerIndex
		{
			get 
			{
				// The reset value -1, or any index outside 0–3, falls back to player one, so
				// rumble then goes to the first pad.
				if (_mainControllerIndex < 0 || _mainControllerIndex > 3)
				{
					return PlayerIndex.One;
				}
				return (PlayerIndex)_mainControllerIndex;
			} 
		}

		public static CurrentProfileHandler ProfileHandler
		{
			get { return _profileHandler; }
		}

		/// <summary>
		/// These read statics on CurrentProfileHandler, not the _profileHandler instance.
		/// </summary>
		public static RobotSaveData SaveData
		{
			get { return CurrentProfileHandler.SaveData; }
		}

		public static ItanoOptionData Options
		{
			get { return CurrentProfileHandler.Options; }
		}

		public static RobotGraphicOptionData GraphicOptions
		{
			get { return CurrentProfileHandler.GraphicOptions; }
		}

		public static RobotFontCache FontCache 
		{
			get { return _fontCache; }
		}

		public static RobotAchievementManager Achievements
		{
			get { return _achievementManager; }
		}

		public static void SetMainControllerIndex(int controllerIndex)
		{
			_mainControllerIndex = controllerIndex;
		}

		public static void ResetMainControllerIndex()
		{
			SetMainControllerIndex(-1);
		}

		public static bool MainControllerIsKeyboard()
		{
			return false;
		}

		/// <summary>
		/// The technique name is the enum name. Only Default with vignette enabled appends
		/// "Vignette" and lowers intensity from 1.5 to 1.25; for example, Default with vignette
		/// gives "DefaultVignette". VignetteEnabled returns the pending option value, so
		/// uncommitted changes already apply here.
		/// </summary>
		public static void SetScreenShader(ScreenShader shaderType)
		{
			string effectName = shaderType.ToString();
			float vignetteIntensity = 1.5f;

			if (GraphicOptions.VignetteEnabled && shaderType == ScreenShader.Default)
			{
				effectName += "Vignette";
				vignetteIntensity = 1.25f;
			}

			BriririoEngineComponent.Instance.PostProcessEffect.Shader.Parameters["VignetteIntensity"].SetValue(vignetteIntensity);
			BriririoEngineComponent.Instance.PostProcessEffect.Shader.CurrentTechnique = BriririoEngineComponent.Instance.PostProcessEffect.Shader.Techniques[effectName];
		}

		public static void EnterMenus()
		{
			// Builds the sprites only when both are absent, so repeated calls don't stack
			// duplicates.
			if (_bgSprite == null && _scanlineSprite == null)
			{
				_bgSprite = CreateHudSprite(PrivaLix.Spatial.SpatialItemType.Position, "TitleBG", Vector2.Zero, 0.95f);
				_scanlineSprite = CreateHudSprite(PrivaLix.Spatial.SpatialItemType.Position, "ScanLines", Vector2.Zero, 0.94f);
			}
		}

		/// <summary>
		/// Nulling both references lets the next EnterMenus build them again.
		/// </summary>
		public static void ExitMenus()
		{
			BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_bgSprite);
			BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_scanlineSprite);
			_bgSprite = null;
			_scanlineSprite = null;
		}

		public static void SetVideoFile(string videoFilename)
		{
		}
		
		/// <summary>
		/// Adds the sprite at scale 1 to the HUD index; removing it is up to the caller.
		/// </summary>
		public static SpriteRenderingData CreateHudSprite(SpatialItemType itemType, string textureLabel, Vector2 spritePos, float depth)
		{
			SpriteRenderingData spriteData = SpriteRenderingData.Create(
				itemType, 
				BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(textureLabel),
				spritePos,
				1.0f,
				depth
			);

			BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(spriteData);
			return spriteData;
		}

		public static void Update(float deltaSeconds)
		{
			ItanoGlobals.InGameMain.Playfield.Update(deltaSeconds);
			_profileHandler.Update();

			UpdateVibration(deltaSeconds);
		}

		/// <summary>
		/// Calls add up: Strong plus Weak gives 1.4, which the next update clamps to 1. With rumble
		/// off nothing is added, though existing levels still decay.
		/// </summary>
		public static void StartVibration(InGameVibrationType vibrationType)
		{
			if (Options.RumbleEnabled)
			{
				switch(vibrationType)
				{
					case InGameVibrationType.Weak:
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

		private static void UpdateVibration(float deltaSeconds)
		{
			// Decays at 1 per second, so a lone Strong hit rumbles for about one second and a Weak
			// one for about 0.4.
			_lowFrequencyMotor = MathHelper.Clamp(_lowFrequencyMotor - VIBRATION_DEGRADE_SPEED * deltaSeconds, 0, 1);
			_highFrequencyMotor = MathHelper.Clamp(_highFrequencyMotor - VIBRATION_DEGRADE_SPEED * deltaSeconds, 0, 1);

			// Sent every frame, even at zero, which is what stops the motors once the levels run
			// out.
			GamePad.SetVibration(ItanoGlobals.MainPlayerIndex, _lowFrequencyMotor, _highFrequencyMotor);
		}

		/// <summary>
		/// Asks the cache for each font during Initialize, before any scene needs it.
		/// </summary>
		private static void PrecacheFonts()
		{
			ItanoGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/MenuButtonFont");
			ItanoGlobals.FontCache.GetSpriteFont("InGame/InGameFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/GuideFont");
			ItanoGlobals.FontCache.GetSpriteFont("Fonts/xboxControllerSpriteFont");

			// Sub-screen fonts
			ItanoGlobals.FontCache.GetSpriteFont("Menu/AchievementTitleFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/AchievementDescriptionFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/CreditsBigFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/LevelDetailBodyFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/EndGameBigFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/EndGameMediumFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/EndGameSmallFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/EndLevelStatFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/FeatAccomplishedFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/AchievementDisplayFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/LevelDetailHeadingFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/LevelDetailBodyFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/TitleFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/CopyrightFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/TutorialFont");
			ItanoGlobals.FontCache.GetSpriteFont("Menu/LevelIntroFont");
		}
	}
}
