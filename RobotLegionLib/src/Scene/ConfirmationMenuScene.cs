using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using PrivaLix;
using RobotLegionLib.Menu;
using PrivaLix.Menu;

namespace RobotLegionLib.Scene
{
    /// <summary>
    /// Yes/No or single-button dialog whose title, buttons and follow-up scene set all depend on
    /// the ConfirmationMenuType given at construction.
    /// </summary>
    public class ConfirmationMenuScene : MenuSceneBase
    {
        #region Members

        private ConfirmationMenuType _confirmationType;

        #endregion // Members

        #region Constructor

        public ConfirmationMenuScene(ConfirmationMenuType confirmationType)
        {
            _confirmationType = confirmationType;
            // Deactivation waits on the global screen fader (see IsDeactivatingDone), so the fade
            // started by a "Yes" can finish before the scene leaves.
            _hasDeactivationTransition = true; 
        }
        
        #endregion // Constructor

        #region MenuSceneBase Implementation

        protected override void OnActivated()
        {
            base.OnActivated();

            if (_confirmationType == ConfirmationMenuType.PurchaseGame)
            {
                CreateHudSprite("ScanLines", Vector2.Zero, 0.94f);
            }
            
            // Draw the title
            SpriteFont titleFont = RobotGlobals.FontCache.GetSpriteFont("Menu/MenuButtonFont");
            // Title is measured so its frame grows with the text; error titles vary with the
            // profile error state.
            Vector2 titleSize = titleFont.MeasureString(ConfirmationTitle());
            Vector2 titlePosition = new Vector2(0, -95);
            // Text is drawn two units below the frame centre, at layer 0.55, in front of the frame
            // at 0.60.
            CreateTextSprite(titleFont, ConfirmationTitle(), titlePosition + new Vector2(0, 2), 0.55f, Color.White, Vector2.One * 2);

            // Draw a frame around the title
            CreateFrameSprite("MenuFrame", titlePosition, titleSize + new Vector2(30, 30), 0.60f);

            Vector2 menuFramePosition = new Vector2(0, 75);
            if (IsErrorScene())
            {
                // IsFatalError is true for every error scene, so this always reads "Return to
                // Title" here.
                string okText = IsFatalError() ? "Return to Title" : "OK";
                Vector2 okButtonSize = EstimateButtonSize(okText, new Vector2(40, 20));

                // Draw frame for the "OK" button
                CreateFrameSprite("MenuFrame", menuFramePosition, new Vector2(okButtonSize.X + 100, 100), 0.60f);

                // Error dialogs have one button, whose payload is still "Yes" so
                // OnDecisionDelegate handles it like a confirm.
                CreateMenuActor("ConfirmMenu", 1);
                AddMenuButton(okText, "Yes", menuFramePosition + new Vector2(0, 0), okButtonSize);
            }
            else
            {
                // Measure the size of the "Yes" button to determine how big to make our overall layout
                Vector2 yesButtonSize = EstimateButtonSize("Yes", new Vector2(40, 20));

                // Draw frame for the "Yes" and "No" buttons
                CreateFrameSprite("MenuFrame", menuFramePosition, new Vector2(200, 200), 0.60f);

                // Now create the actual buttons
                CreateMenuActor("ConfirmMenu", 2);
                // Both buttons share the "Yes" size so they line up inside the fixed 200x200
                // frame.
                AddMenuButton("Yes", "Yes", menuFramePosition + new Vector2(0, -40), yesButtonSize);
                AddMenuButton("No", "No", menuFramePosition + new Vector2(0, 35), yesButtonSize);
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void OnDecisionDelegate(MenuItem chosenItem)
        {
            base.OnDecisionDelegate(chosenItem);

            // Each type does its own work first; every "Yes" then switches to the scene set chosen
            // by ConfirmSceneSet.
            if (chosenItem.Payload == "Yes")
            {
                if (_confirmationType == ConfirmationMenuType.Error)
                {
                    // Clear the error states, so that the rest of the menus can load without interference
                    CurrentProfileHandler.ClearErrorStatus();
                    // Profile state is cleared before leaving so the title screen does not open
                    // straight into the same error again.
                    CurrentProfileHandler.ResetProfileChangeCheck();
                    CurrentProfileHandler.ClearCurrentGamer();

                    // Return to the title screen
                    RobotGlobals.ExitMenus();
                }
                else if (_confirmationType == ConfirmationMenuType.NewGame)
                {
                    // Fade out and unload all assets
                    RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;

                    // Erase the save data on the session profile
                    CurrentProfileHandler.ResetSaveData();

                    // Set the starting level to Stage 1.  We must do this before loading the Pause menu,
                    // so that the sounds associated with the Pause menu can be correctly cued up.
                    RobotGlobals.InGameMain.SelectedLevel = RobotGlobals.SaveData.GetFirstUnclearedLevel();
                }
                else if (_confirmationType == ConfirmationMenuType.ExitStage)
                {
                    // Fade out and unload all assets
                    RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
                }
                else if (_confirmationType == ConfirmationMenuType.GotoTitle)
                {
                    // Clear the current gamer.  It seems like this is safe to do, even if we only log-in and out without
                    // changing profiles.
                    CurrentProfileHandler.ClearCurrentGamer();

                    // Return to the title screen
                    RobotGlobals.ExitMenus();
                }
                else if (_confirmationType == ConfirmationMenuType.CancelOptions)
                {
                    // Revert the options back to the saved option settings
                    RobotGlobals.Options.CancelPendingValues();
                }
                else if (_confirmationType == ConfirmationMenuType.PurchaseGame)
                {
                    // Go to the Xbox's default Marketplace screen for the game
                    // Only try to do this if the player is able to make purchases
                    if (CurrentProfileHandler.IsAbleToBuy())
                    {
                        CurrentProfileHandler.AttemptPurchase();
                    }
                }

                // Reached for every confirm type, including a purchase that was not attempted
                // because the player cannot buy.
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet(ConfirmSceneSet());
            }
            else if (chosenItem.Payload == "No")
            {
                // Error dialogs have no "No" button, so this guard only matters if a "No" payload
                // turns up anyway.
                if (!IsErrorScene())
                {
                    BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet(RejectSceneSet());
                }
            }
        }

        protected override bool IsDeactivatingDone(float deltaSeconds)
        {
            // Holds this scene until any fade started on confirm has reached its target.
            return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
        }

        protected override bool OnBackButtonPressed()
        {
            // Back acts as "No". An error dialog has only its OK button, so Back takes it and the
            // error is cleared as on OK.
            if (IsErrorScene())
            {
                OnDecisionDelegate(new MenuItem("Yes", null));
                return true;
            }
            BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet(RejectSceneSet());
            return true;
        }

        #endregion // MenuSceneBase Implementation

        #region Utility

        private bool IsErrorScene()
        {
            return _confirmationType == ConfirmationMenuType.Error;
        }

        private string ConfirmationTitle()
        {
            switch (_confirmationType)
            {
                case ConfirmationMenuType.NewGame:
                    return "Erase Save Data and Start New Game?";
                case ConfirmationMenuType.ExitStage:
                    return "Return to Main Menu?";
                case ConfirmationMenuType.GotoTitle:
                    return "Return to Title Screen?";
                case ConfirmationMenuType.CancelOptions:
                    return "Discard Option Changes?";
                case ConfirmationMenuType.PurchaseGame:
                    return "Buy full game to play this level?";
                case ConfirmationMenuType.Error:
                    return GetErrorMessage();
                default:
                    // Any type not listed falls through to the dashboard exit prompt, matching
                    // "Exit" in ConfirmSceneSet.
                    return "Exit to Xbox Dashboard?";
            }
        }

        private bool IsFatalError()
        {
            // Every error scene is treated as fatal, so the non-fatal branch in ConfirmSceneSet is
            // never taken.
            if (IsErrorScene())
            {
                return true;
            }

            return false;
        }

        private string GetErrorMessage()
        {
            // A sign-in change takes priority over any storage error status.
            if (CurrentProfileHandler.ProfileChangeDetected)
            {
                return "Sign-in change detected.";
            }

            switch (CurrentProfileHandler.ErrorStatus)
            {
                case GamerErrorStatus.NoDevice: return "Unable to locate device for read/write.";
                case GamerErrorStatus.NotEnoughSpace: return "Not enough space on device for save data.";
                case GamerErrorStatus.ReadError: return "Error reading save data.";
                case GamerErrorStatus.WriteError: return "Error writing save data.";
                default:
                    // With no known error status, a missing gamer is the most specific message
                    // left.
                    if (CurrentProfileHandler.CurrentGamer == null)
                    {
                        return "No Gamer Profile signed in.";
                    }
                    return "Error while accessing profile data.";
            }
        }

        /// <summary>
        /// Scene set names must match the sets registered with the scene manager; a mismatch breaks
        /// navigation.
        /// </summary>
        private string ConfirmSceneSet()
        {
            switch (_confirmationType)
            {
                case ConfirmationMenuType.NewGame:
                    return "Tutorial";
                case ConfirmationMenuType.ExitStage:
                    return "MainMenu";
                case ConfirmationMenuType.GotoTitle:
                    return "Title";
                case ConfirmationMenuType.CancelOptions:
                    return "TitleMenu";
                case ConfirmationMenuType.PurchaseGame:
                    return "RetryLevel";
                case ConfirmationMenuType.Error:
                    if (IsFatalError())
                    {
                        return "Title";
                    }
                    else
                    {
                        // Non-fatal errors return to the menu they came from, TitleMenu or
                        // otherwise MainMenu.
                        if (BriririoEngineComponent.Instance.SceneManager.PreviousSceneSetName == "TitleMenu")
                        {
                            return "TitleMenu";
                        }
                        else
                        {
                            return "MainMenu";
                        }
                    }
                default:
                    return "Exit";
            }
        }

        /// <summary>
        /// Only the types listed go back anywhere special; everything else, errors included, goes
        /// to TitleMenu.
        /// </summary>
        private string RejectSceneSet()
        {
            switch (_confirmationType)
            {
                case ConfirmationMenuType.NewGame:
                    return "TitleMenu";
                case ConfirmationMenuType.ExitStage:
                    return "Pause";
                case ConfirmationMenuType.GotoTitle:
                    return "TitleMenu";
                case ConfirmationMenuType.CancelOptions:
                    return "OptionMenu";
                default:
                    return "TitleMenu";
            }
        }

        #endregion // Utility
    }
}
