/*
 * Builds and drives the controller button hint bar and the cash readout for the menus. Initialize
 * renders a text texture for each button label and each counter digit into the texture library,
 * mounts the hints on a frame actor, and registers the frame and a counter actor with the engine's
 * actor list and HUD index; Cleanup removes both again. UpdateButtonLayout chooses which hints are
 * visible and packs them from right to left, and the buy hint appears only in trial mode. Show and
 * Hide do nothing while the frame is null, which is the case before Initialize and after Cleanup.
 */
#region Using Statements
using PrivaLix.Actor;
using PrivaLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix.Sprite;
using PrivaLix.Spatial;
using PrivaLix.Asset;
using PrivaLix.Misc;
#endregion

namespace RobotLegionLib.Menu
{
	/// <summary>
	/// ButtonGuide
	/// A reusable object that implements a sensible guide for the buttons on 360 controller
	/// </summary>
	public class ButtonGuide
	{

		#region Constants
		/// <summary>
		/// These are the texture names under which Initialize renders the text sprites, and the
		/// mounted HUD sprites are created with the same keys.
		/// </summary>
		private const string DECIDE_BUTTON = "ButtonGuide.DecideButton";
		private const string BACK_BUTTON = "ButtonGuide.BackButton";
		private const string SELECT_ICON = "ButtonGuide.SelectIcon";
		private const string BUY_BUTTON = "ButtonGuide.BuyButton";
		private const string BUY_BUTTON_FLASH = "ButtonGuide.BuyButtonFlash";
		private const string GUIDE_CASH = "ButtonGuide.Cash";
		/// <summary>
		/// Digit textures are named by appending 0 to 9 to this base, for example
		/// "ButtonGuide.CashCounter7", and the counter actor is given this base name.
		/// </summary>
		private const string COUNTER_BASE_NAME = "ButtonGuide.CashCounter";
		private const string COUNTER_BLANK = "ButtonGuide.CounterBlank";
		#endregion

		#region Fields
		/// <summary>
		/// These visibility flags persist between calls and are read by the parameterless
		/// UpdateButtonLayout.
		/// </summary>
		bool _showBack;
		bool _showDecide;
		bool _showSelect;
		bool _showBuyNow;

		SpriteMount _decideSprite;
		SpriteMount _backSprite;
		SpriteMount _selectSprite;
		SpriteMount _buyNowSprite;
		SpriteMount _buyNowFlashSprite;
		FrameSpriteActor _guideFrame;
		CounterSpriteActor _cashCounter;
		#endregion

		#region Public Functions
		public void Initialize()
		{
			_guideFrame = new FrameSpriteActor("Guide");
			_guideFrame.SetupFrameAssets(BriririoEngineComponent.Instance.TextureLibrary, "MenuFrame", 0.4f);
			BriririoEngineComponent.Instance.ActorList.AddActor(_guideFrame);
			BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(_guideFrame.SpriteData);
			// The frame is 1100 by 48 and sits at (0, 272) in HUD coordinates.
			_guideFrame.FrameDimensions = new Vector2(1100, 48);
			_guideFrame.Position = new Vector2(0, 272);

			TextTextureWriter ttWriter = new TextTextureWriter(BriririoEngineComponent.Instance.TextureLibrary);

			SpriteFont font = RobotGlobals.FontCache.GetSpriteFont("Menu/GuideFont");
			SpriteFont xboxControllerIcons = RobotGlobals.FontCache.GetSpriteFont("Fonts/xboxControllerSpriteFont");
			ttWriter.CreateButtonGuideTextSprite(font, xboxControllerIcons, BACK_BUTTON, "Back", ")", 0.25f, new Vector2(-4.0f, 0.0f));
			ttWriter.CreateButtonGuideTextSprite(font, xboxControllerIcons, DECIDE_BUTTON, "Decide", "\'", 0.25f, new Vector2(-4.0f, 0.0f));
			ttWriter.CreateButtonGuideTextSprite(font, xboxControllerIcons, SELECT_ICON, "Select", "!", 0.125f, new Vector2(-4.0f, 6.0f));
			ttWriter.CreateButtonGuideTextSprite(font, xboxControllerIcons, BUY_BUTTON, "BUY NOW!", "&", 0.25f, new Vector2(-4.0f, 0.0f));
			// This uses the same label with an empty icon string; it is mounted on the buy hint
			// below and tinted red.
			ttWriter.CreateButtonGuideTextSprite(font, xboxControllerIcons, BUY_BUTTON_FLASH, "BUY NOW!", "", 0.25f, new Vector2(-4.0f, 0.0f));
			ttWriter.CreateTextSprite(font, GUIDE_CASH, "Cash:");
			ttWriter.CreateTextSprite(font, COUNTER_BLANK, " ");//@warning Ensure there is a blank character first since then we can pull it out cheaply
			// Renders one texture for each decimal digit used by the cash counter.
			for (int i = 0; i < 10; i++)
			{
				ttWriter.CreateTextSprite(font, COUNTER_BASE_NAME + i, i.ToString());
			}

			// Each hint is mounted on the frame, so the Position that UpdateButtonLayout later
			// assigns is relative to the frame.
			_backSprite = _guideFrame.SpriteData.Mount(RobotGlobals.CreateHudSprite(SpatialItemType.Dynamic, BACK_BUTTON, _guideFrame.Position, 0.35f));
			_decideSprite = _guideFrame.SpriteData.Mount(RobotGlobals.CreateHudSprite(SpatialItemType.Dynamic, DECIDE_BUTTON, _guideFrame.Position, 0.35f));
			_selectSprite = _guideFrame.SpriteData.Mount(RobotGlobals.CreateHudSprite(SpatialItemType.Dynamic, SELECT_ICON, _guideFrame.Position, 0.35f));

			_buyNowSprite = _guideFrame.SpriteData.Mount(RobotGlobals.CreateHudSprite(SpatialItemType.Dynamic, BUY_BUTTON, _guideFrame.Position, 0.35f));

			// This sprite is mounted on the buy hint rather than on the frame, so it follows the
			// buy hint wherever the layout places it, offset by (8, -1).
			_buyNowFlashSprite = _buyNowSprite.Sprite.Mount(RobotGlobals.CreateHudSprite(SpatialItemType.Dynamic, BUY_BUTTON_FLASH, _guideFrame.Position, 0.34f));
			_buyNowFlashSprite.Position = new Vector2(8.0f, -1.0f);
			_buyNowFlashSprite.Sprite.SpriteColor = Color.Red;

			// From left to right: cash icon at -475, "Cash:" at -415 and the counter at -345, all
			// relative to the frame.
			// A mount's offset is scaled by the frame, so the pixel offsets are divided by its scale.
			_guideFrame.SpriteData.Mount(RobotGlobals.CreateHudSprite(SpatialItemType.Dynamic, "CashIcon", _guideFrame.Position + new Vector2(-475.0f, 0.0f), 0.35f)).Position = new Vector2(-475.0f / _guideFrame.SpriteData.Scale.X, 0.0f);
			_guideFrame.SpriteData.Mount(RobotGlobals.CreateHudSprite(SpatialItemType.Dynamic, GUIDE_CASH, _guideFrame.Position + new Vector2(-415.0f, 0.0f), 0.35f)).Position = new Vector2(-415.0f / _guideFrame.SpriteData.Scale.X, 0.0f);

			_cashCounter = new CounterSpriteActor("CashCounter");
			_cashCounter.SetupCounterAssets(BriririoEngineComponent.Instance.TextureLibrary, COUNTER_BLANK, COUNTER_BASE_NAME, 7, 0.35f);
			// The counter is a separate actor rather than a mount, so its position is the frame
			// position plus an unscaled offset.
			_cashCounter.Position = _guideFrame.Position + new Vector2(-345.0f, 0.0f);
			_cashCounter.CounterAlignment = CounterSpriteAlignment.Right;
			BriririoEngineComponent.Instance.ActorList.AddActor(_cashCounter);
			BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(_cashCounter.SpriteData);

			// Starts with the back, decide and select hints all shown, then loads the current cash
			// into the counter.
			UpdateButtonLayout(true, true, true);
			UpdateCashCounter();
		}

		/// <summary>
		/// Removes the counter and the frame from both the actor list and the HUD index, then drops
		/// the references; the null frame is what makes Show and Hide skip their work afterwards.
		/// </summary>
		public void Cleanup()
		{
			BriririoEngineComponent.Instance.ActorList.RemoveActor(_cashCounter);
			BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_cashCounter.SpriteData);
			_cashCounter = null;

			BriririoEngineComponent.Instance.ActorList.RemoveActor(_guideFrame);
			BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_guideFrame.SpriteData);
			_guideFrame = null;
		}

        /// <summary>
        /// Places visible hints from right to left in frame-relative units, starting at x 6.5 and
        /// stepping left by each shown hint's width. For example, with buy hidden and back, decide
        /// and select shown, back goes at 6.5, decide at 4.3 and select at 1.8. Hidden hints keep
        /// their old position and take no space, except select, which is always moved to the
        /// current slot.
        /// </summary>
        public void UpdateButtonLayout()
        {
            Vector2 newPosition = new Vector2(6.5f, 0.0f);
            _buyNowSprite.Visibility = _showBuyNow;
            if (_showBuyNow)
            {
                _buyNowSprite.Position = newPosition;
                newPosition.X = newPosition.X - 2.5f;
            }
            _backSprite.Visibility = _showBack;
            if (_showBack)
            {
                _backSprite.Position = newPosition;
                newPosition.X = newPosition.X - 2.2f;
            }
            _decideSprite.Visibility = _showDecide;
            if (_showDecide)
            {
                _decideSprite.Position = newPosition;
                newPosition.X = newPosition.X - 2.5f;
            }
            _selectSprite.Visibility = _showSelect;
            _selectSprite.Position = newPosition;
            newPosition.X = newPosition.X - 2.6f;
        }
        /// <summary>
        /// Force hides the buy now - used to stop showing buy now during intro as we do not want people to miss any of it
        /// </summary>
        public void UpdateButtonLayoutForceHideBuy()
        {
            // Lays out the bar with the buy hint hidden, then restores the trial-mode flag. The
            // buy hint stays hidden until the next UpdateButtonLayout call, which may show it
            // again.
            _showBuyNow = false;
            UpdateButtonLayout();

            _showBuyNow = CurrentProfileHandler.IsTrialMode();
        }
		public void UpdateButtonLayout(bool showBack, bool showDecide, bool showSelect)
		{
			_showBack = showBack;
			_showDecide = showDecide;
			_showSelect = showSelect;
            // The buy hint follows trial mode, whatever the arguments are.
            _showBuyNow = CurrentProfileHandler.IsTrialMode();

			UpdateButtonLayout();
		}

		public void UpdateCashCounter()
		{
			// Reads the cash from the save data; Show calls this again so the counter is current
			// whenever the guide reappears.
			_cashCounter.SetValue(RobotGlobals.SaveData.CurrentCash);
		}

		public void Show()
		{
			if (_guideFrame != null)
			{
				_guideFrame.SpriteData.Visibility = true;

				_cashCounter.SpriteData.Visibility = true;
				UpdateCashCounter();
			}
		}

		public void Hide()
		{
			if (_guideFrame != null)
			{
				_guideFrame.SpriteData.Visibility = false;

				_cashCounter.SpriteData.Visibility = false;
			}
		}
		#endregion
	}
}
