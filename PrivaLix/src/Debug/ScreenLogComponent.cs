/*
 * A drawable game component that adds nothing to its base class's update and draw. AddLog is
 * static, so it can be called without an instance, and it writes the message to the
 * System.Diagnostics debug listeners.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PrivaLix.Debug
{
    public class ScreenLogComponent : DrawableGameComponent
    {
        public ScreenLogComponent(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        public static void AddLog(String log)
        {

            System.Diagnostics.Debug.WriteLine(log);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
