using System.Reflection;
using Microsoft.Xna.Framework.Input;
using PrivaLix.Menu;
using RobotLegionLib;
using RobotLegionLib.Scene;
using Xunit;

namespace Itano.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture _game;
        public StartTests(GameFixture game) { _game = game; }

        static MenuActor Menu(GameFixture game, string scene)
        {
            return (MenuActor)typeof(MenuSceneBase).GetField("_menuActor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Scenes.GetScene(scene));
        }

        [Fact]
        public void LogoThenTitleThenStartReachesTheTitleMenu()
        {
            _game.Run(() => { _game.Scenes.SetCurrentSceneSet("Logo"); return 0; });
            _game.UntilSceneSet("Title", "Title", 30);

            _game.Press(Keys.Space);
            _game.UntilSceneSet("TitleMenu", "TitleMenu");
            Assert.Equal(0, RobotGlobals.MainControllerIndex);
            Assert.True(CurrentProfileHandler.GamerSignedIn());
            Assert.True(CurrentProfileHandler.SaveDataReadComplete);

            // A first run has no Continue: Start New Game, Options, Credits, Exit Game.
            MenuActor menu = Menu(_game, "TitleMenu");
            Assert.Equal(4, menu.ItemCount);
            Assert.Equal("PlayFirst", menu.GetSelectedItem().Payload);
            _game.Press(Keys.Down);
            Assert.Equal("Options", menu.GetSelectedItem().Payload);
            _game.Press(Keys.Up);
            Assert.Equal("PlayFirst", menu.GetSelectedItem().Payload);
        }
    }
}
