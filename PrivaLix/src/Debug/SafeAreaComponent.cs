/*
 * Wraps a SafeArea object as a drawable game component, creating it in Initialize, giving it the
 * graphics device on LoadContent and drawing it after the base draw.
 */
using Microsoft.Xna.Framework;

namespace PrivaLix.Debug
{
    public class SafeAreaComponent : DrawableGameComponent
    {
        private SafeArea _safeArea;

        public SafeAreaComponent(Game game) : base(game)
        {}

        public override void Initialize()
        {
            _safeArea = new SafeArea();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            // Relies on Initialize having run first, since _safeArea is only created there.
            _safeArea.LoadGraphicsContent(Game.GraphicsDevice);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            _safeArea.Draw();
        }
    }
}
