using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Itano;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using PrivaLix;
using PrivaLix.Input;
using PrivaLix.Scene;
using Xunit;

namespace Itano.Tests
{
    /// <summary>
    /// Keys a test holds down, read by the game's input map like a keyboard.
    /// </summary>
    public class ScriptedKeys : InputSource
    {
        public readonly HashSet<Keys> Held = new HashSet<Keys>();
        HashSet<Keys> _now = new HashSet<Keys>(), _last = new HashSet<Keys>();

        public override void Update() { _last = _now; _now = new HashSet<Keys>(Held); }
        public override bool IsButtonDown(InputMapping mapping) { return mapping.GetKey() != null && _now.Contains(mapping.GetKey().Value); }
        public override bool IsButtonPressed(InputMapping mapping) { return IsButtonDown(mapping) && !_last.Contains(mapping.GetKey().Value); }
        public override bool IsConnected() { return false; }
        public override float GetFloat(InputMapping mapping) { return IsButtonDown(mapping) ? 1 : 0; }
        /// <summary>WASD is the left stick and the arrow keys the right one, as on the keyboard.</summary>
        public override Vector2 GetVector2(InputMapping mapping)
        {
            bool left = mapping.GetThumbstick() == InputThumbstick.Left;
            Func<Keys, Keys, float> axis = (minus, plus) => (_now.Contains(plus) ? 1 : 0) - (_now.Contains(minus) ? 1 : 0);
            return left ? new Vector2(axis(Keys.A, Keys.D), axis(Keys.S, Keys.W)) : new Vector2(axis(Keys.Left, Keys.Right), axis(Keys.Down, Keys.Up));
        }
    }

    /// <summary>
    /// One running game for the whole test run (MonoGame allows one per process), driven frame by
    /// frame on its own thread. Saves go to a fresh folder.
    /// </summary>
    public class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        public ItanoGame Game;
        public ScriptedKeys Keys = new ScriptedKeys();
        public string SaveFolder = Path.Combine(Path.GetTempPath(), "itano-tests-" + Guid.NewGuid().ToString("N"));

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            StorageDevice.RootDirectory = SaveFolder;
            Thread thread = new Thread(() => { foreach (Action action in _work.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.Start();
            Run(() =>
            {
                Game = new ItanoGame(new string[0]);
                Game.RunOneFrame();
                BriririoEngineComponent.Instance.InputMap.AddInputSource(0, Keys);
                return 0;
            });
        }

        public GameSceneManager Scenes { get { return BriririoEngineComponent.Instance.SceneManager; } }

        /// <summary>The enemies the level's spawner has in play.</summary>
        public static List<RobotLegionLib.InGame.EnemyRobotActor> ActiveEnemies()
        {
            return (List<RobotLegionLib.InGame.EnemyRobotActor>)typeof(RobotLegionLib.InGame.EnemySpawner).GetField("_activeEnemies", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(RobotLegionLib.RobotGlobals.InGameMain.Spawner);
        }

        /// <summary>The menu of a menu scene, to see its items and selection.</summary>
        public PrivaLix.Menu.MenuActor Menu(string scene)
        {
            return (PrivaLix.Menu.MenuActor)typeof(RobotLegionLib.Scene.MenuSceneBase).GetField("_menuActor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Scenes.GetScene(scene));
        }

        public T Run<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Add(() => { try { result = func(); } catch (Exception e) { error = e; } done.Set(); });
                done.Wait();
            }
            if (error != null) throw new Exception("on the game thread", error);
            return result;
        }

        public void Frames(int count)
        {
            Run(() => { for (int i = 0; i < count; i++) Game.RunOneFrame(); return 0; });
        }

        /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
        public void Until(Func<bool> condition, double seconds = 20, string what = null)
        {
            bool met = Run(() =>
            {
                DateTime end = DateTime.Now.AddSeconds(seconds);
                while (!condition())
                {
                    if (DateTime.Now > end) return false;
                    Game.RunOneFrame();
                }
                return true;
            });
            Assert.True(met, "timed out waiting for " + (what ?? "the game"));
        }

        /// <summary>Waits until the scene set is current and its scenes have reached their states.</summary>
        public void UntilSceneSet(string setName, string activeScene, double seconds = 20)
        {
            Until(() => Scenes.CurrentSceneSetName == setName && Scenes.GetScene(activeScene).SceneState == GameSceneState.Activated, seconds, setName);
        }

        /// <summary>Goes through the title with Space, which signs the local gamer in and reads the save.</summary>
        public void SignIn()
        {
            Run(() => { Scenes.SetCurrentSceneSet("Title"); return 0; });
            UntilSceneSet("Title", "Title");
            Press(Microsoft.Xna.Framework.Input.Keys.Space);
            UntilSceneSet("TitleMenu", "TitleMenu");
            Assert.True(RobotLegionLib.CurrentProfileHandler.SaveDataReadComplete);
        }

        /// <summary>Starts a level through its intro, as the menus do, and waits for play.</summary>
        public void StartLevel(int level)
        {
            Run(() => { RobotLegionLib.RobotGlobals.InGameMain.SelectedLevel = level; Scenes.SetCurrentSceneSet("LevelIntro"); return 0; });
            UntilSceneSet("InGame", "InGame", 30);
        }

        /// <summary>Presses a key for one frame and lets it go.</summary>
        public void Press(Keys key)
        {
            Run(() => { Keys.Held.Add(key); Game.RunOneFrame(); Keys.Held.Remove(key); Game.RunOneFrame(); return 0; });
        }

        public void Dispose()
        {
            try { Run(() => { Game.Dispose(); return 0; }); } catch (Exception) { }
            _work.CompleteAdding();
            try { Directory.Delete(SaveFolder, true); } catch (Exception) { }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
