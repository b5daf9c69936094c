/*
 * Plays a level through the shared GameFixture to check how each enemy kind behaves. Every kind
 * but the boss and the bug is spawned around a hero kept at full health, and the states each kind
 * reaches and whether it fired are gathered on each poll of Until; then a slicer and a carrier are
 * checked for particular cases. Private fields are read by reflection. Trial mode is switched off
 * for the run and back on in finally, since later tests in the collection see the same Guide.
 */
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
    /// <summary>
    /// Tests in the "Game" collection share one GameFixture, and xUnit runs them one after another,
    /// so state changed here, such as trial mode, must be put back.
    /// </summary>
    [Collection("Game")]
    public class EnemyTests
    {
        readonly GameFixture _game;
        public EnemyTests(GameFixture game) { _game = game; }

        /// <summary>
        /// Reads the robot's private reload timer; the loop below takes a value above zero as a
        /// sign that the robot has fired.
        /// </summary>
        static float Reload(RobotActor robot)
        {
            return (float)typeof(RobotActor).GetField("_reloadTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(robot);
        }

        /// <summary>
        /// The declaring type is passed in because Type.GetField with NonPublic finds a private
        /// field only on the type that declares it, not through a subclass such as a particular
        /// enemy class.
        /// </summary>
        static object Field(object owner, System.Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void EveryEnemyKindSpawnsWalksAndDoesItsOwnThing()
        {
            _game.SignIn();
            // The IsTrialMode setter is internal to the GamerServices assembly, which opens its
            // internals to Itano.Tests; it starts as true there.
            _game.Run(() => { Guide.IsTrialMode = false; return 0; });
            try
            {
                _game.StartLevel(16);
                Dictionary<string, HashSet<string>> states = new Dictionary<string, HashSet<string>>();
                HashSet<string> fired = new HashSet<string>();
                Dictionary<EnemyRobotActor, string> lastState = new Dictionary<EnemyRobotActor, string>();
                List<bool> batFlightsEndedOutside = new List<bool>();
                List<string> shortIntervals = new List<string>();
                _game.Run(() =>
                {
                    // Clearing the level first leaves only the enemies requested below.
                    RobotGlobals.InGameMain.Spawner.KillAll();
                    int angle = 0;
                    foreach (EnemyType type in Enum.GetValues(typeof(EnemyType)))
                    {
                        // angle += 20 increments before the value is passed, so the first kind
                        // gets 20, the second 40, and so on. The bug is covered later through the
                        // carrier.
                        if (type != EnemyType.Boss && type != EnemyType.Bug)
                            RobotGlobals.InGameMain.Spawner.AddSpawnRequest(type, 0.05f, angle += 20);
                    }
                    return 0;
                });
                // The hero stands in the middle and is kept alive while they come at it.
                _game.Until(() =>
                {
                    PlayerRobotActor hero = RobotGlobals.InGameMain.HeroRobot;
                    // The amount is CurrentHp minus MaxHp, which is never positive: a hero at 30
                    // of 100 gets -70.
                    hero.TakeDamage(hero.CurrentHp - hero.MaxHp, hero.Position, Vector2.UnitY);
                    foreach (EnemyRobotActor enemy in GameFixture.ActiveEnemies())
                    {
                        string kind = enemy.GetType().Name;
                        if (!states.ContainsKey(kind)) states[kind] = new HashSet<string>();
                        states[kind].Add(enemy.CurrentState.StateName);
                        if (Reload(enemy) > 0) fired.Add(kind);
                        // A bat's charge ends once it is out of the level.
                        string last;
                        // Only a change from FLYING to WALKING between two polls counts as a
                        // finished charge; lastState holds each enemy's state from the previous
                        // poll.
                        if (kind == "BatRobotActor" && lastState.TryGetValue(enemy, out last) && last == "FLYING" && enemy.CurrentState.StateName == "WALKING")
                            batFlightsEndedOutside.Add(RobotGlobals.InGameMain.Battlefield.OutOfLevel(enemy, 0));
                        lastState[enemy] = enemy.CurrentState.StateName;
                        // Once drawn, the time to the next change of heading keeps to its Min to Max range.
                        float interval = (float)Field(enemy, typeof(EnemyRobotActor), "BehaviourUpdateInterval");
                        EnemyParameter parameter = (EnemyParameter)Field(enemy, typeof(EnemyRobotActor), "_enemyParameter");
                        // Zero is skipped as an interval not drawn yet; any other value below the
                        // minimum is collected and asserted empty after the loop.
                        if (interval != 0 && interval < parameter.BehaviourUpdateIntervalMin) shortIntervals.Add(kind);
                    }
                    // The bat check runs first: a finished flight is recorded only after a bat has
                    // been seen, so states["BatRobotActor"] cannot throw. The loop ends once a bat
                    // has prepared and finished a charge, a teleporter has faded out and each of
                    // the six shooting kinds has fired.
                    return batFlightsEndedOutside.Count > 0 && states["BatRobotActor"].Contains("PREPARING")
                        && states.ContainsKey("TeleporterRobotActor") && states["TeleporterRobotActor"].Contains("FADEOUT")
                        && fired.IsSupersetOf(new[] { "EnemyRobotActor", "TwinShotRobotActor", "RocketeerRobotActor", "ShotgunnerRobotActor", "SpinnerRobotActor", "CarrierRobotActor" });
                }, 40, "every kind to act");
                // Goof, Spitter and Warrior are plain enemy robots; the other thirteen kinds have classes of their own.
                Assert.Equal(14, states.Count);
                Assert.DoesNotContain(false, batFlightsEndedOutside);
                Assert.Empty(shortIntervals);

                // A slicer taken off the battlefield while slicing comes back in its normal phase, sword body and all.
                SlicerRobotActor slicer = _game.Run(() => (SlicerRobotActor)GameFixture.ActiveEnemies().Find(e => e is SlicerRobotActor && e.IsAlive));
                // Waits for the private slicing flag, so the slicer is taken off in the middle of
                // a slice.
                _game.Until(() => (bool)Field(slicer, typeof(SlicerRobotActor), "_bSlicing"), 10, "slicing");
                _game.Run(() =>
                {
                    RobotGlobals.InGameMain.ActorList.RemoveActor(slicer);
                    RobotGlobals.InGameMain.ActorList.AddActor(slicer);
                    return 0;
                });
                // After it is added back, touch damage must equal the private base value again,
                // not the value it had while slicing.
                Assert.Equal((int)Field(slicer, typeof(SlicerRobotActor), "_baseTouchDamage"), slicer.TouchDamage);
                Box2D.XNA.Body sword = ((Box2D.XNA.Fixture)Field(slicer, typeof(SlicerRobotActor), "_slicingCollisionFixture")).GetBody();
                // The sword fixture's body must be in the world's private body list. The world's
                // DestroyBody removes a body from that list, so this fails if the sword body was
                // destroyed and not made again.
                Assert.Contains(sword, (List<Box2D.XNA.Body>)Field(PrivaLix.BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.World, typeof(Box2D.XNA.World), "_bodies"));

                // A carrier releases its bugs when it dies, and they count towards the level.
                Func<int> spawned = () => RobotGlobals.InGameMain.Spawner.EnemiesToGo + RobotGlobals.InGameMain.SessionStats.EnemiesDestroyed;
                EnemyRobotActor carrier = null;
                // The count is taken in the same Run as the killing blow, before the carrier can
                // release anything.
                int before = _game.Run(() =>
                {
                    carrier = GameFixture.ActiveEnemies().Find(e => e.GetType().Name == "CarrierRobotActor" && e.IsAlive);
                    carrier.TakeDamage(100000, carrier.Position, Vector2.UnitY);
                    return spawned();
                });
                // Either the carrier has left the active list or its state reads DEAD.
                _game.Until(() => !GameFixture.ActiveEnemies().Contains(carrier) || carrier.CurrentState.StateName == "DEAD", 5, "the carrier to die");
                // EnemiesToGo plus EnemiesDestroyed rises only if the released bugs were added to
                // the level's count.
                Assert.True(_game.Run(spawned) > before);
            }
            finally
            {
                // Puts trial mode back for the other tests in the collection, even when an
                // assertion has failed.
                _game.Run(() => { Guide.IsTrialMode = true; return 0; });
            }
        }
    }
}
