using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace RobotLegionLib
{
    /// <summary>
    /// The trial mode counter that the program installs when it starts with the "trial" argument.
    /// The game stays a trial for as long as the store says it has not been bought.
    /// </summary>
    public class TrialModeCounter : GameComponent
    {
        public TrialModeCounter(Game game)
            : base(game)
        {
        }

        public bool IsTrialMode
        {
            get { return Guide.IsTrialMode; }
        }
    }
}
