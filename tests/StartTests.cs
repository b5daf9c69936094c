/*
 * Drives the running game through a shared fixture to check the start-up flow and sprite packing.
 * The first test switches to the logo scene set, waits for the title, presses Space and then
 * inspects profile state and navigation in the title menu. The second builds solid-colour textures
 * on the game's graphics device, packs them and reads the packed pixels back to confirm where each
 * one landed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework.Input;
using PrivaLix.Menu;
using RobotLegionLib;
using RobotLegionLib.Scene;
using Xunit;

namespace Itano.Tests
{
    /// <summary>
    /// Test classes in the xUnit "Game" collection share one GameFixture instance and do not run in
    /// parallel, so scene and profile state carries over from one test to the next.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture _game;
        public StartTests(GameFixture game) { _game = game; }

        [Fact]
        public void LogoThenTitleThenStartReachesTheTitleMenu()
        {
            _game.Run(() => { _game.Scenes.SetCurrentSceneSet("Logo"); return 0; });
            _game.UntilSceneSet("Title", "Title", 30);

            _game.Press(Keys.Space);
            _game.UntilSceneSet("TitleMenu", "TitleMenu");
            // Pressing Space on the title must make controller 0 the main controller, sign a gamer
            // in and finish reading save data before the menu is shown.
            Assert.Equal(0, RobotGlobals.MainControllerIndex);
            Assert.True(CurrentProfileHandler.GamerSignedIn());
            Assert.True(CurrentProfileHandler.SaveDataReadComplete);

            // A first run has no Continue: Start New Game, Options, Credits, Exit Game.
            MenuActor menu = _game.Menu("TitleMenu");
            Assert.Equal(4, menu.ItemCount);
            Assert.Equal("PlayFirst", menu.GetSelectedItem().Payload);
            // Down moves the selection from Start New Game to Options and Up brings it back.
            _game.Press(Keys.Down);
            Assert.Equal("Options", menu.GetSelectedItem().Payload);
            _game.Press(Keys.Up);
            Assert.Equal("PlayFirst", menu.GetSelectedItem().Payload);
        }

        [Fact]
        public void PackedTexturesKeepTheirPixelsAtTheirRectangles()
        {
            _game.Run(() =>
            {
                GraphicsDevice device = BriririoEngineComponent.Instance.Game.GraphicsDevice;
                List<Texture2D> textures = new List<Texture2D>();
                foreach (Color color in new[] { Color.Red, Color.Lime, Color.Blue })
                {
                    Texture2D texture = new Texture2D(device, 500, 3);
                    Color[] pixels = new Color[500 * 3];
                    for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
                    texture.SetData(pixels);
                    textures.Add(texture);
                }
                // The list starts with one unrelated rectangle so the test can show that
                // PackSprites appends to it, leaving entries 1 to 3 for the three textures.
                List<Rectangle> rects = new List<Rectangle> { new Rectangle(0, 0, 1, 1) };
                Texture2D packed = TexturePacker.PackSprites(device, textures, rects);

                // Rectangles are appended after what the list held; the third texture starts a new row.
                Assert.Equal(4, rects.Count);
                // Two textures 500 wide fit side by side on the first row, so the second lands at
                // x 500, which also makes the packed texture at least 1000 wide.
                Assert.Equal(new Rectangle(500, 0, 500, 3), rects[2]);
                Assert.Equal(new Rectangle(0, 3, 500, 3), rects[3]);
                Color[] packedPixels = new Color[packed.Width * packed.Height];
                packed.GetData(packedPixels);
                Assert.Equal(Color.Red, packedPixels[0]);
                // Row 2, column 500 lies inside the second texture (rows 0 to 2, columns 500 to
                // 999), so it must be lime.
                Assert.Equal(Color.Lime, packedPixels[500 + packed.Width * 2]);
                // Row 3, column 499 is the last column of the third texture, which was placed at
                // (0, 3).
                Assert.Equal(Color.Blue, packedPixels[packed.Width * 3 + 499]);
                return 0;
            });
        }
    }
}
