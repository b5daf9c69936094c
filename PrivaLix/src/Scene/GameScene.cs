/*
 * Runs a scene through a lifecycle state machine of loading, activation, deactivation and
 * unloading. Load, Unload, Activate and Deactivate only request a state change. SetSceneState
 * resets the state timer and picks a per-state update delegate. Update runs that delegate each
 * frame to poll the abstract hooks of the derived class, such as IsLoadingComplete, and to advance
 * the state when one reports done. When the transition flags are set, activation and deactivation
 * pass through timed intermediate states, and OnActivated or OnDeactivated fires when the
 * transition finishes instead of at once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PrivaLix.Scene
{
    public abstract class GameScene
    {
        private GameSceneState _sceneState;
        /// <summary>
        /// Null in the Loaded and Unloaded states, so Update then only advances the timer.
        /// </summary>
        private Action<float> _stateUpdate;
        private float _secondsInCurrentState;

        #region Transition Properties

        /// <summary>
        /// Indicates whether the scene posses a tranistion upon being activated.
        /// </summary>
        protected bool _hasActivationTransition;
        /// <summary>
        /// Indicates whether the scene posses a tranistion upon being deactivated.
        /// </summary>
        protected bool _hasDeactivationTransition;
        #endregion

        public GameScene()
        {
            _sceneState = GameSceneState.Unloaded;
            _hasActivationTransition = false;
            _hasDeactivationTransition = false;
        }

        #region State Properties

        public GameSceneState SceneState { get { return _sceneState; } }
        /// <summary>
        /// Activating and Deactivating count as not loaded, so Activate and Unload ignore a scene
        /// that is mid-transition.
        /// </summary>
        public bool IsLoaded { get { return ((_sceneState == GameSceneState.Loaded) || (_sceneState == GameSceneState.Activated)); } }
        /// <summary>
        /// Deactivating still counts as activated, so Deactivate accepts it, but Activating does
        /// not.
        /// </summary>
        public bool IsActivated { get { return ((_sceneState == GameSceneState.Activated) || (_sceneState == GameSceneState.Deactivating)); } }
        public bool IsTransitioning { get { return ((_sceneState == GameSceneState.Activating) || (_sceneState == GameSceneState.Deactivating)); } }
        #endregion

        #region State Management

        /// <summary>
        /// Gets the seconds spent in our current scene state.  Usful for timing scene states.
        /// </summary>
        public float SecondsInCurrentState { get { return _secondsInCurrentState; } }

        /// <summary>
        /// Entering Loading calls StartLoading. A repeat call while already Loading has no effect,
        /// because SetSceneState ignores the current state.
        /// </summary>
        public void Load()
        {
            SetSceneState(GameSceneState.Loading);
        }

        public void Unload()
        {
            // True only in the Loaded state itself: IsLoaded allows Loaded or Activated, and
            // IsActivated excludes Activated.
            if (IsLoaded && !IsActivated)
            {
                SetSceneState(GameSceneState.Unloading);
            }
        }

        public void Activate()
        {
            if (IsLoaded)
            {
                // Without a transition the callback fires now; with one it waits for
                // UpdateActivating to report the transition done.
                if (!_hasActivationTransition)
                {
                    OnActivated();
                }
                SetSceneState(_hasActivationTransition ? GameSceneState.Activating : GameSceneState.Activated);
            }
        }
        /// <summary>
        /// Occurs when the scene is activated.  This will not occur if there is any activation
        /// transition.
        /// </summary>
        protected virtual void OnActivated()
        { }

        public void Deactivate()
        {
            if (IsActivated)
            {
                if (!_hasDeactivationTransition)
                {
                    OnDeactivated();
                }
                SetSceneState(_hasDeactivationTransition ? GameSceneState.Deactivating : GameSceneState.Loaded);
            }
        }
        /// <summary>
        /// Occurs when the scene is deactivated. This will not occur if there is any deactivation
        /// transition.
        /// </summary>
        protected virtual void OnDeactivated()
        { }
        #endregion


        public void Update(float deltaSeconds)
        {
            // Update to suit the current scene state
            if (_stateUpdate != null)
                _stateUpdate(deltaSeconds);

            // Added after the delegate runs, so a state entered during this call starts at one
            // frame's time; with a deltaSeconds of 0.016, SecondsInCurrentState reads 0.016, not
            // 0.
            _secondsInCurrentState += deltaSeconds;
        }

        private void UpdateActivating(float deltaSeconds)
        {
            if (IsActivatingDone(deltaSeconds))
            {
                OnActivated();
                SetSceneState(GameSceneState.Activated);
            }
        }
        private void UpdateDeactivating(float deltaSeconds)
        {
            if (IsDeactivatingDone(deltaSeconds))
            {
                OnDeactivated();
                SetSceneState(GameSceneState.Loaded);
            }
        }
        private void UpdateLoading(float deltaSeconds)
        {
            if (IsLoadingComplete())
            {
                SetSceneState(GameSceneState.Loaded);
            }
        }
        private void UpdateUnloading(float deltaSeconds)
        {
            if (IsUnloadingComplete())
            {
                SetSceneState(GameSceneState.Unloaded);
            }
        }

        private void SetSceneState(GameSceneState gameSceneState)
        {
            if (_sceneState != gameSceneState)
            {
                // Every real state change restarts the timer and drops the previous state's
                // handler before a new one is chosen.
                _secondsInCurrentState = 0.0f;
                _stateUpdate = null;
                _sceneState = gameSceneState;
                switch (_sceneState)
                {
                    case GameSceneState.Loaded:
                        break;
                    case GameSceneState.Loading:
                        // StartLoading runs before the handler is set, so the next Update begins
                        // polling IsLoadingComplete.
                        StartLoading();
                        _stateUpdate = UpdateLoading;
                        break;
                    case GameSceneState.Activating:
                        _stateUpdate = UpdateActivating;
                        break;
                    case GameSceneState.Activated:
                        _stateUpdate = UpdateActivated;
                        break;
                    case GameSceneState.Deactivating:
                        _stateUpdate = UpdateDeactivating;
                        break;
                    case GameSceneState.Unloading:
                        StartUnloading();
                        _stateUpdate = UpdateUnloading;
                        break;
                }
            }
        }
        protected virtual bool IsActivatingDone(float deltaSeconds)
        {
            // The default reports done at once, so the transition ends on the first Update after
            // Activate.
            return true;
        }
        protected virtual bool IsDeactivatingDone(float deltaSeconds)
        {
            return true;
        }
        #region Loading Logic
        protected abstract void StartLoading();
        protected abstract bool IsLoadingComplete();
        #endregion
        #region Unloading Logic
        protected abstract void StartUnloading();
        protected abstract bool IsUnloadingComplete();
        /// <summary>
        /// Called on every Update while the scene is in the Activated state.
        /// </summary>
        protected abstract void UpdateActivated(float deltaSeconds);
        #endregion

    }
}
