/*
 * Frame sprite actor with one flag, ButtonEnabled, that marks whether the frame is navigable. The
 * flag starts true and is only stored here, for other menu code to read or change.
 */
using System;
using Microsoft.Xna.Framework;
using PrivaLix.Actor;

namespace RobotLegionLib.Menu
{
    public class MenuFrameSpriteActor : FrameSpriteActor
    {
        #region Members

        // Whether or not this frame is navigable
        private bool _buttonEnabled;

        #endregion // Members

        #region Constructor

        public MenuFrameSpriteActor(String name)
            : base(name)
        {
            _buttonEnabled = true;
        }
        
        #endregion // Constructor

        #region Properties

        public bool ButtonEnabled
        {
            get { return _buttonEnabled; }
            set { _buttonEnabled = value; }
        }

        #endregion // Properties
    }
}
