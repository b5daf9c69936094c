/*
 * Drives the game's menus through the shared fixture. Each test signs in, sets up save or option
 * data on the game thread, moves to a scene set directly or with scripted key presses, and then
 * checks save data, files in the save folder, the current scene set or sprite layout. Every class
 * in the "Game" collection shares one fixture, so state carries over between tests; tests
 * therefore reset the save or options first and delete any file they break. Frames only advance
 * inside Run, so asserts made outside it read state while the game is idle.
 */
using System.IO;
using Microsoft.Xna.Framework.Input;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Menu;
using PrivaLix.Sprite;
using RobotLegionLib;
using RobotLegionLib.Menu;
using RobotLegionLib.Scene;
using Xunit;

namespace Itano.Tests
{
    /// <summary>
    /// xUnit gives every class in this collection the single GameFixture from GameCollection and
    /// runs their tests one after another, never in parallel.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture _game;
        public MenuTests(GameFixture game) { _game = game; }

        /// <summary>
        /// Waits for the scene that shares the set's name, so it suits only sets whose main scene
        /// is named like the set.
        /// </summary>
        void Show(string set)
        {
            _game.Run(() => { _game.Scenes.SetCurrentSceneSet(set); return 0; });
            _game.UntilSceneSet(set, set);
        }

        [Fact]
        public void BuyingAnUpgradeTakesTheCashRaisesTheLevelAndIsSaved()
        {
            _game.SignIn();
            // Save data is reset and the cash set inside Run so that no frame reads a half-changed
            // save.
            _game.Run(() => { CurrentProfileHandler.ResetSaveData(); RobotGlobals.SaveData.CurrentCash = 1200; return 0; });
            Show("Upgrades");
            // The price is read before buying, so the later checks do not depend on a fixed price.
            int price = _game.Run(() => RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.Armor].Price);

            // Space picks the item the menu opens on, and the asserts expect that to be Armor.
            _game.Press(Keys.Space);
            Assert.Equal(1200 - price, RobotGlobals.SaveData.CurrentCash);
            Assert.Equal(1, RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.Armor].Level);
            Assert.True(RobotGlobals.Achievements.IsUnlocked(RobotAchievementType.MECHANIC.ToString()));

            // Without the cash for the next level, buying is refused.
            _game.Press(Keys.Space);
            // With 1200 minus one price left, a second purchase at the next level's price is
            // refused, so cash and level stay the same.
            Assert.Equal(1200 - price, RobotGlobals.SaveData.CurrentCash);
            Assert.Equal(1, RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.Armor].Level);

            // The purchase was written to the storage folder and reads back.
            _game.Run(() => { RobotGlobals.SaveData.CurrentCash = 0; CurrentProfileHandler.ReadGamerSaveData(); return 0; });
            // Cash was set to 0 just before the read, so getting 1200 minus the price back can
            // only come from the file.
            Assert.Equal(1200 - price, RobotGlobals.SaveData.CurrentCash);
            Assert.Equal(1, RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.Armor].Level);

            // The armor upgrade makes the hero tougher in the next level.
            _game.StartLevel(1);
            // StartLevel waits up to 30 seconds for the InGame scene to be activated before MaxHp
            // is read.
            Assert.Equal(250, RobotGlobals.InGameMain.HeroRobot.MaxHp);
        }

        [Fact]
        public void TheGuideShowsTheCashIconLabelAndNumberFromLeftToRight()
        {
            _game.SignIn();
            _game.Run(() => { CurrentProfileHandler.ResetSaveData(); RobotGlobals.SaveData.CurrentCash = 123456; return 0; });
            Show("MainMenu");
            _game.Run(() =>
            {
                // The frame is found by its actor name and cast to SpriteActor; the cast throws if
                // that actor is something else.
                SpriteRenderingData frame = ((SpriteActor)BriririoEngineComponent.Instance.ActorList.GetActor("Guide")).SpriteData;
                // The last two mounted on the frame are the cash icon and "Cash:".
                Assert.Equal(-475f, frame.GetMount(frame.MountCount - 2).Sprite.Position.X - frame.Position.X, 1);
                // The label sits 60 units to the right of the icon: -415 minus -475.
                Assert.Equal(-415f, frame.GetMount(frame.MountCount - 1).Sprite.Position.X - frame.Position.X, 1);
                // The number starts at the counter's place, right of the label.
                SpriteRenderingData counter = ((SpriteActor)BriririoEngineComponent.Instance.ActorList.GetActor("CashCounter")).SpriteData;
                // A six-digit amount, 123456, gives several digit mounts, and each one is checked.
                for (int i = 0; i < counter.MountCount; i++)
                {
                    Assert.True(counter.GetMount(i).Position.X >= 0);
                }
                return 0;
            });
        }

        [Fact]
        public void AStageOpensWhenTheOneBeforeItIsWon()
        {
            _game.SignIn();
            _game.Run(() =>
            {
                CurrentProfileHandler.ResetSaveData();
                // Perfect and Normal both count as wins; the wins in stages 1 and 2 open stage 3.
                RobotGlobals.SaveData.StageVictory[0] = StageVictoryType.Perfect;
                RobotGlobals.SaveData.StageVictory[1] = StageVictoryType.Normal;
                return 0;
            });
            Show("LevelSelect");
            MenuActor menu = _game.Menu("LevelSelect");
            // Only the open stages can be chosen: 1 always, 2 and 3 after wins in 1 and 2.
            Assert.Equal(3, menu.ItemCount);
            for (int i = 0; i < 3; i++)
            {
                // Each item's display actor is cast to MenuFrameSpriteActor to read whether its
                // button is enabled.
                Assert.True(((MenuFrameSpriteActor)menu.GetMenuItem(i).DisplayActor).ButtonEnabled);
            }
        }

        [Fact]
        public void OptionChangesApplyOrAreDiscarded()
        {
            _game.SignIn();
            // The defaults are committed so that the test starts with nothing pending and a sound
            // volume of 1.0.
            _game.Run(() => { RobotGlobals.Options.RestoreDefaults(); RobotGlobals.Options.CommitValues(); return 0; });
            Show("OptionMenu");

            // Left lowers the sound volume by one step at once; Backspace asks before discarding.
            _game.Press(Keys.Left);
            // One step lowers 1.0 to 0.95, compared to three decimal places.
            Assert.Equal(0.95f, RobotGlobals.Options.SoundVolume, 3);
            _game.Press(Keys.Back);
            _game.UntilSceneSet("ConfirmCancelOptions", "ConfirmCancelOptions");
            // Space confirms the dialog's discard, which restores the committed 1.0.
            _game.Press(Keys.Space);
            _game.UntilSceneSet("TitleMenu", "TitleMenu");
            Assert.Equal(1.0f, RobotGlobals.Options.SoundVolume, 3);

            // Apply Settings, the last item, keeps the change and writes the options.
            Show("OptionMenu");
            _game.Frames(15); // held left/right repeats every 0.125 s, and the last press set that delay
            _game.Press(Keys.Left);
            // From the first item, four Down presses reach Apply Settings.
            for (int i = 0; i < 4; i++) _game.Press(Keys.Down);
            _game.Press(Keys.Space);
            _game.UntilSceneSet("TitleMenu", "TitleMenu");
            Assert.False(RobotGlobals.Options.HasPendingCommits());
            // The saved 0.95 begins with "0.9", so the substring check matches it. The file lies
            // under SaveFolder because the fixture pointed StorageDevice.RootDirectory there.
            Assert.Contains("<SoundVolume>0.9", File.ReadAllText(Path.Combine(_game.SaveFolder, "Robot Legions", "robotOptions.xml")));
        }

        [Fact]
        public void BackFromTheTitleMenuAsksAndThenSignsTheGamerOut()
        {
            _game.SignIn();
            _game.Press(Keys.Back);
            _game.UntilSceneSet("ConfirmGotoTitle", "ConfirmGotoTitle");
            _game.Press(Keys.Space);
            _game.UntilSceneSet("Title", "Title");
            // Confirming the dialog leaves the title screen with no gamer signed in.
            Assert.False(CurrentProfileHandler.GamerSignedIn());
        }

        [Fact]
        public void TheHelpAndUpsellScreensLoadThoughNoMenuLeadsToThem()
        {
            _game.SignIn();
            // Each Show waits for its scene to be activated, which proves the screen loaded even
            // though no menu item leads to it.
            Show("HelpMenu");
            Show("UpsellRlMenu");
            Show("UpsellLotrlMenu");
            _game.Press(Keys.Back);
            _game.UntilSceneSet("TitleMenu", "TitleMenu");
        }

        [Fact]
        public void AnUnreadableSaveShowsTheErrorDialogWhichGoesBackToTheTitle()
        {
            _game.SignIn();
            Show("MainMenu");
            _game.Run(() =>
            {
                // Non-XML text takes the place of the save; ErrorStatus is ReadError as soon as
                // ReadGamerSaveData returns, before any frame runs.
                File.WriteAllText(Path.Combine(_game.SaveFolder, "Robot Legions", "robotSave.xml"), "not a save");
                CurrentProfileHandler.ReadGamerSaveData();
                return 0;
            });
            Assert.Equal(GamerErrorStatus.ReadError, CurrentProfileHandler.ErrorStatus);
            _game.UntilSceneSet("ConfirmError", "ConfirmError");
            _game.Press(Keys.Space);
            _game.UntilSceneSet("Title", "Title");
            Assert.Equal(GamerErrorStatus.None, CurrentProfileHandler.ErrorStatus);
            Assert.False(CurrentProfileHandler.GamerSignedIn());

            // Back on the dialog takes its only button too.
            File.Delete(Path.Combine(_game.SaveFolder, "Robot Legions", "robotSave.xml"));
            // The broken file is deleted first, because SignIn asserts that the save read
            // completed.
            _game.SignIn();
            _game.Run(() =>
            {
                File.WriteAllText(Path.Combine(_game.SaveFolder, "Robot Legions", "robotSave.xml"), "not a save");
                CurrentProfileHandler.ReadGamerSaveData();
                return 0;
            });
            _game.UntilSceneSet("ConfirmError", "ConfirmError");
            _game.Press(Keys.Back);
            _game.UntilSceneSet("Title", "Title");
            Assert.Equal(GamerErrorStatus.None, CurrentProfileHandler.ErrorStatus);
            // Deleting the file again keeps later tests in the shared fixture from meeting the
            // broken save.
            File.Delete(Path.Combine(_game.SaveFolder, "Robot Legions", "robotSave.xml"));
        }
    }
}
