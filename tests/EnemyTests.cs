using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using RobotLegionLib;
using RobotLegionLib.InGame;
using Xunit;

namespace Itano.Tests
{
    [Collection("Game")]
    public class EnemyTests
    {
        readonly GameFixture _game;
        public EnemyTests(GameFixture game) { _game = game; }

        static float Reload(RobotActor robot)
        {
            return (float)typeof(RobotActor).GetField("_reloadTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(robot);
        }

        [Fact]
        public void EveryEnemyKindSpawnsWalksAndDoesItsOwnThing()
        {
            _game.SignIn();
            _game.Run(() => { Guide.IsTrialMode = false; return 0; });
            try
            {
                _game.StartLevel(16);
                Dictionary<string, HashSet<string>> states = new Dictionary<string, HashSet<string>>();
                HashSet<string> fired = new HashSet<string>();
                _game.Run(() =>
                {
                    RobotGlobals.InGameMain.Spawner.KillAll();
                    int angle = 0;
                    foreach (EnemyType type in Enum.GetValues(typeof(EnemyType)))
                    {
                        if (type != EnemyType.Boss && type != EnemyType.Bug)
                            RobotGlobals.InGameMain.Spawner.AddSpawnRequest(type, 0.05f, angle += 20);
                    }
                    return 0;
                });
                // The hero stands in the middle and is kept alive while they come at it.
                _game.Until(() =>
                {
                    PlayerRobotActor hero = RobotGlobals.InGameMain.HeroRobot;
                    hero.TakeDamage(hero.CurrentHp - hero.MaxHp, hero.Position, Vector2.UnitY);
                    foreach (EnemyRobotActor enemy in GameFixture.ActiveEnemies())
                    {
                        string kind = enemy.GetType().Name;
                        if (!states.ContainsKey(kind)) states[kind] = new HashSet<string>();
                        states[kind].Add(enemy.CurrentState.StateName);
                        if (Reload(enemy) > 0) fired.Add(kind);
                    }
                    return states.ContainsKey("BatRobotActor") && states["BatRobotActor"].Contains("PREPARING")
                        && states.ContainsKey("TeleporterRobotActor") && states["TeleporterRobotActor"].Contains("FADEOUT")
                        && fired.IsSupersetOf(new[] { "EnemyRobotActor", "TwinShotRobotActor", "RocketeerRobotActor", "ShotgunnerRobotActor", "SpinnerRobotActor", "CarrierRobotActor" });
                }, 40, "every kind to act");
                // Goof, Spitter and Warrior are plain enemy robots; the other thirteen kinds have classes of their own.
                Assert.Equal(14, states.Count);

                // A carrier releases its bugs when it dies, and they count towards the level.
                Func<int> spawned = () => RobotGlobals.InGameMain.Spawner.EnemiesToGo + RobotGlobals.InGameMain.SessionStats.EnemiesDestroyed;
                EnemyRobotActor carrier = null;
                int before = _game.Run(() =>
                {
                    carrier = GameFixture.ActiveEnemies().Find(e => e.GetType().Name == "CarrierRobotActor" && e.IsAlive);
                    carrier.TakeDamage(100000, carrier.Position, Vector2.UnitY);
                    return spawned();
                });
                _game.Until(() => !GameFixture.ActiveEnemies().Contains(carrier) || carrier.CurrentState.StateName == "DEAD", 5, "the carrier to die");
                Assert.True(_game.Run(spawned) > before);
            }
            finally
            {
                _game.Run(() => { Guide.IsTrialMode = true; return 0; });
            }
        }
    }
}
