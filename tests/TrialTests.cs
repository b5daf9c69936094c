/*
 * Checks trial-mode purchase behaviour through the shared game fixture. In trial, level 10 is held
 * behind a buy prompt while level 9 plays. The buy-now button stays visible but buys nothing for a
 * local gamer. Guide.IsTrialMode is cleared to reach the paid path and set again afterwards.
 */
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PrivaLix.Sprite;
using RobotLegionLib;
using RobotLegionLib.Menu;
using Xunit;

namespace Itano.Tests
{
    [Collection("Game")]
    public class TrialTests
    {
        readonly GameFixture _game;
        public TrialTests(GameFixture game) { _game = game; }

        /// <summary>
        /// Sets the selected level first, then switches to the level intro scene set.
        /// </summary>
        void Intro(int level)
        {
            _game.Run(() => { RobotGlobals.InGameMain.SelectedLevel = level; _game.Scenes.SetCurrentSceneSet("LevelIntro"); return 0; });
        }

        [Fact]
        public void InTrialLevelTenAsksToBuyAndOnlyAPaidGamePlaysIt()
        {
            _game.SignIn();
            Assert.True(CurrentProfileHandler.IsTrialMode());

            // No goes back to the title menu.
            Intro(10);
            _game.UntilSceneSet("ConfirmPurchaseGame", "ConfirmPurchaseGame");
            // Down then Space picks the prompt's second option, No, while the next block presses
            // Space alone to pick Yes.
            _game.Press(Keys.Down);
            _game.Press(Keys.Space);
            _game.UntilSceneSet("TitleMenu", "TitleMenu");

            // Yes tries the purchase, which the store refuses, and retries the level: still a trial.
            Intro(10);
            _game.UntilSceneSet("ConfirmPurchaseGame", "ConfirmPurchaseGame");
            _game.Press(Keys.Space);
            // After Yes the game passes through RetryLevel and comes back to the purchase prompt,
            // because the refused purchase leaves it in trial.
            _game.Until(() => _game.Scenes.CurrentSceneSetName == "RetryLevel", 10, "retry");
            _game.UntilSceneSet("ConfirmPurchaseGame", "ConfirmPurchaseGame");
            Assert.True(Guide.IsTrialMode);

            // Level 9 plays in the trial.
            _game.StartLevel(9);

            // The finally block restores trial mode even if starting level 10 fails, because later
            // tests in the shared collection expect trial mode.
            _game.Run(() => { Guide.IsTrialMode = false; return 0; });
            try
            {
                _game.StartLevel(10);
            }
            finally
            {
                _game.Run(() => { Guide.IsTrialMode = true; return 0; });
            }
        }

        [Fact]
        public void TheBuyButtonShowsInTrialAndBuysNothingForALocalGamer()
        {
            _game.SignIn();
            // The buy-now sprite is a private field, so it is read by reflection. If the field is
            // renamed, GetField returns null and the test throws.
            SpriteMount buy = (SpriteMount)typeof(ButtonGuide).GetField("_buyNowSprite", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(RobotGlobals.GlobalScene.ButtonGuide);
            Assert.True(buy.Visibility);
            Assert.Equal(0, RobotGlobals.MainControllerIndex);
            Assert.False(CurrentProfileHandler.IsAbleToBuy());

            // X is pressed by a gamer who cannot buy, so the game stays in trial and the button
            // stays shown.
            _game.Press(Keys.X);
            Assert.True(CurrentProfileHandler.IsTrialMode());
            Assert.True(buy.Visibility);
        }
    }
}
