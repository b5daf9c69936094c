/*
 * Base for playable sequences. Start and Stop set the play state and then tell the assigned
 * updater, if there is one, so it can track which sequences are running.
 */
using Microsoft.Xna.Framework;


using PrivaLix.Actor;
using PrivaLix.Sprite;

namespace PrivaLix.Animation
{
    public abstract class Sequence
    {
        protected SequencePlayState _playState;
        protected SequenceUpdater _currentUpdater;

        public abstract void Tick(float deltaSeconds);

        /// <summary>
        /// This is write-only. With no updater assigned, Start and Stop only change the play state.
        /// </summary>
        public SequenceUpdater CurrentUpdater { set { _currentUpdater = value; } }

        public bool IsPlaying { get { return _playState == SequencePlayState.Playing; } }

        public void Start()
        {
            _playState = SequencePlayState.Playing;

            if(_currentUpdater != null)
                _currentUpdater.OnSequenceStart(this);
        }

        public void Stop()
        {
            _playState = SequencePlayState.Stopped;

            if (_currentUpdater != null)
                _currentUpdater.OnSequenceStop(this);
        }
    }
}
