/*
 * Plays levels in the shared running game: starting a new game, winning, losing, pausing and
 * fighting the boss. Each test sets state directly on the game thread through Run, such as the
 * hero's position, damage, collected cash or killing every enemy, and then runs frames with Until
 * until the expected scene set or state appears. Keys added to the fixture's Held set stay down
 * across frames until they are removed, and that is how the hero keeps aiming. Results are checked
 * in save data, session stats and the save file.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PrivaLix;
using RobotLegionLib;
using RobotLegionLib.InGame;
using Xunit;

namespace Itano.Tests
{
    [Collection("Game")]
    public class PlayTests
    {
        readonly GameFixture _game;
        public PlayTests(GameFixture game) { _game = game; }

        /// <summary>
        /// A shortcut to the in-game state that every test here reads.
        /// </summary>
        static InGameMain Main { get { return RobotGlobals.InGameMain; } }

        [Fact]
        public void NewGameGoesThroughTutorialAndIntroIntoLevelOneAndWins()
        {
            _game.SignIn();
            // With the save reset, the title menu's first choice leads to the tutorial rather than
            // straight into play.
            _game.Run(() => { CurrentProfileHandler.ResetSaveData(); _game.Scenes.SetCurrentSceneSet("Title"); return 0; });
            _game.UntilSceneSet("Title", "Title");
            _game.Press(Keys.Space);
            _game.UntilSceneSet("TitleMenu", "TitleMenu");
            _game.Press(Keys.Space);
            // The 30-second limit leaves time for the tutorial scene to load.
            _game.UntilSceneSet("Tutorial", "Tutorial", 30);
            _game.Press(Keys.Space);
            _game.UntilSceneSet("LevelIntro", "LevelIntro");
            // LevelIntro is already current, so SelectedLevel has been set to 1 before play
            // begins.
            Assert.Equal(1, Main.SelectedLevel);
            _game.UntilSceneSet("InGame", "InGame");
            // The HUD's armor number ends at its place, left of the "/".
            _game.Run(() =>
            {
                PrivaLix.Sprite.SpriteRenderingData armor = ((PrivaLix.Actor.SpriteActor)Main.ActorList.GetActor("PlayerHealth")).SpriteData;
                for (int i = 0; i < armor.MountCount; i++)
                {
                    // Every digit mount has an X offset of 0 or less, so the number grows leftward
                    // from its anchor and stays right-aligned.
                    Assert.True(armor.GetMount(i).Position.X <= 0);
                }
                return 0;
            });

            // The schedule brings enemies in; the hero, put beside one and aiming at it, shoots it.
            _game.Until(() => GameFixture.ActiveEnemies().Exists(e => e.IsAlive && !Main.Battlefield.OutOfLevel(e, 0)), 20, "an enemy on the battlefield");
            _game.Run(() =>
            {
                EnemyRobotActor target = GameFixture.ActiveEnemies().Find(e => e.IsAlive && !Main.Battlefield.OutOfLevel(e, 0));
                // The hero is placed 80 units to the left of the target.
                Main.HeroRobot.Position = target.Position - new Vector2(80, 0);
                // ScriptedKeys maps the arrow keys to the right stick, so a held Right gives (1,
                // 0), aiming at the target on the right.
                _game.Keys.Held.Add(Keys.Right);
                return 0;
            });
            // Either a kill or any damaged enemy counts as a hit, since one shot may or may not be
            // enough to destroy it.
            _game.Until(() => Main.SessionStats.EnemiesDestroyed > 0 || GameFixture.ActiveEnemies().Exists(e => e.CurrentHp < e.MaxHp), 5, "a hit");
            // Releasing the key matters because Held belongs to the shared fixture and would stay
            // down in later tests.
            _game.Run(() => { _game.Keys.Held.Remove(Keys.Right); return 0; });

            // Every scheduled enemy killed ends the level in victory; the results are saved.
            _game.Run(() => { Main.Spawner.KillAll(); return 0; });
            _game.UntilSceneSet("Victory", "Victory");
            Assert.NotEqual(StageVictoryType.None, RobotGlobals.SaveData.StageVictory[0]);
            // Winning level 1 makes level 2 the first one not yet cleared.
            Assert.Equal(2, RobotGlobals.SaveData.GetFirstUnclearedLevel());
            Assert.True(File.Exists(Path.Combine(_game.SaveFolder, "Robot Legions", "robotSave.xml")));

            // Next Level, the first button, goes on to level 2's intro.
            _game.Press(Keys.Space);
            _game.UntilSceneSet("LevelIntro", "LevelIntro");
            Assert.Equal(2, Main.SelectedLevel);
        }

        [Fact]
        public void DefeatCountsADeathAndPaysHalf()
        {
            _game.SignIn();
            // The engine's registered sequence count is taken before the intro so it can be
            // compared once play has begun.
            int sequences = _game.Run(() => BriririoEngineComponent.Instance.SequenceUpdater.RegisteredSequenceCount);
            _game.StartLevel(2);
            // The intro's animations leave the engine's updater along with the intro.
            Assert.Equal(sequences, _game.Run(() => BriririoEngineComponent.Instance.SequenceUpdater.RegisteredSequenceCount));
            int deaths = 0, cash = 0;
            _game.Run(() =>
            {
                deaths = RobotGlobals.SaveData.TimesKilled;
                cash = RobotGlobals.SaveData.CurrentCash;
                Main.SessionStats.CollectedCash = 100;
                // Damage of 100000 is applied so the hero dies at once.
                Main.HeroRobot.TakeDamage(100000, Main.HeroRobot.Position, Vector2.UnitY);
                return 0;
            });
            _game.UntilSceneSet("Lose", "Lose");
            Assert.Equal(deaths + 1, RobotGlobals.SaveData.TimesKilled);
            // Half of the 100 collected, that is 50, is added to the saved cash.
            Assert.Equal(cash + 50, RobotGlobals.SaveData.CurrentCash);

            // Upgrades, the second button, leaves the defeat screen's grayscale behind.
            _game.Press(Keys.Down);
            _game.Press(Keys.Space);
            _game.UntilSceneSet("UpgradesInGame", "Upgrades");
            // After leaving the defeat screen, the post-process technique is back to "Standard".
            Assert.Equal("Standard", BriririoEngineComponent.Instance.PostProcessEffect.Shader.CurrentTechnique.Name);
        }

        [Fact]
        public void PauseShowsTheMenuAtOnceAndLeavesTheStatsAlone()
        {
            _game.SignIn();
            _game.StartLevel(1);
            int deaths = _game.Run(() => RobotGlobals.SaveData.TimesKilled);
            int cash = _game.Run(() => RobotGlobals.SaveData.CurrentCash);
            _game.Press(Keys.Enter);
            _game.UntilSceneSet("Pause", "Pause");
            // The level stops at once behind the menu, and stays paused with its stats untouched.
            Assert.Equal(PrivaLix.Scene.GameSceneState.Loaded, _game.Scenes.GetScene("InGame").SceneState);
            // Frames keep running for more than three seconds of pause before the stats are
            // compared.
            _game.Until(() => _game.Scenes.GetScene("Pause").SecondsInCurrentState > 3, 10, "three seconds of pause");
            Assert.Equal(deaths, RobotGlobals.SaveData.TimesKilled);
            Assert.Equal(cash, RobotGlobals.SaveData.CurrentCash);

            // Return to Game is the first item.
            _game.Press(Keys.Space);
            _game.UntilSceneSet("InGame", "InGame");
            Assert.True(Main.IsHeroAlive());
        }

        [Fact]
        public void TheBossEntersFightsGoesIntoDangerAndDies()
        {
            _game.SignIn();
            // Trial mode is turned off for level 18, and the finally block turns it back on even
            // if an assertion fails, so later tests are not affected.
            _game.Run(() => { Guide.IsTrialMode = false; return 0; });
            try
            {
                _game.StartLevel(18);
                _game.Until(() => GameFixture.ActiveEnemies().Exists(e => e is BossRobotActor), 30, "the boss");
                BossRobotActor boss = _game.Run(() => (BossRobotActor)GameFixture.ActiveEnemies().Find(e => e is BossRobotActor));
                _game.Run(() => { Main.HeroRobot.TakeDamage(-100000, Vector2.Zero, Vector2.UnitY); return 0; });
                // The boss must reach SPIRAL_FIRE first and SPREAD_FIRE after it, each within 20
                // seconds.
                _game.Until(() => boss.CurrentState.StateName == "SPIRAL_FIRE", 20, "spiral fire");
                _game.Until(() => boss.CurrentState.StateName == "SPREAD_FIRE", 20, "spread fire");

                // Damage of ten times its MaxHp is expected to put the boss into a danger state
                // within 5 seconds; KillAll then ends the level.
                _game.Run(() => { boss.TakeDamage(boss.MaxHp * 10, boss.Position, Vector2.UnitY); return 0; });
                _game.Until(() => boss.DangerState != BossDangerState.None, 5, "danger");
                _game.Run(() => { Main.Spawner.KillAll(); return 0; });
                _game.UntilSceneSet("Victory", "Victory", 30);

                // After the last level, Next Level leads to the end of the game.
                _game.Press(Keys.Space);
                _game.UntilSceneSet("EndGame", "EndGame");
            }
            finally
            {
                _game.Run(() => { Guide.IsTrialMode = true; return 0; });
            }
        }
    }
}
