using System.Collections.Generic;

namespace PrivaLix.Scene
{
	/// <summary>
	/// Holds the target state of each scene in one named set. Only Loaded or Activated are stored;
	/// any other state passed in is ignored.
	/// </summary>
	class GameSceneStateSet
	{
		Dictionary<string, GameSceneState> _sceneStates;
		
		public GameSceneStateSet()
		{
			_sceneStates = new Dictionary<string, GameSceneState>(4);
		}
		
		/// <summary>
		/// Adds a a scene state.  As part of the current set.
		/// </summary>
		public void AddSceneState(string sceneName, GameSceneState sceneState)
		{
			// A scene can be loaded or activated, but not unloaded or transitioning.
			if ((sceneState == GameSceneState.Activated) ||
				(sceneState == GameSceneState.Loaded))
			{
                // Remove existing value
                GameSceneState existingValue;
                // Defining a scene again in the same set replaces its earlier target state.
                if (_sceneStates.TryGetValue(sceneName, out existingValue))
                {
                    _sceneStates.Remove(sceneName);
                }

				// Add new value
                _sceneStates.Add(sceneName, sceneState);
			}
		}
		
		/// <summary>
		/// Returns true if the scene is in the set.
		/// </summary>
		public bool ContainsScene(string sceneName)
		{
            GameSceneState state = GameSceneState.Unloaded;
			return _sceneStates.TryGetValue(sceneName, out state);
		}
		
		/// <summary>
		/// Returns the defined state for a scene.
		/// </summary>
		public GameSceneState GetSceneState(string sceneName)
		{
            // TryGetValue overwrites this initial value on a miss, so a scene outside the set
            // reports default(GameSceneState).
            GameSceneState state = GameSceneState.Unloaded;
            _sceneStates.TryGetValue(sceneName, out state);
			return state;
		}
		
	}
    public class GameSceneManager
    {
        Dictionary<string, GameScene> _registeredScenes;
        Dictionary<string, GameSceneStateSet> _sceneStateSets;
        GameSceneStateSet _currentStateSet;
        bool _stateSetUpToDate;
        string _currentSceneSetName;
        string _previousSceneSetName;

        public GameSceneManager()
        {
            _registeredScenes = new Dictionary<string, GameScene>(32);
            _sceneStateSets = new Dictionary<string, GameSceneStateSet>(16);
            // Starts true so Update only ticks scenes until a set is selected.
            _stateSetUpToDate = true;
            _currentSceneSetName = "";
            _previousSceneSetName = "";
        }

        public int SceneCount { get { return _registeredScenes.Count; } }
        public string PreviousSceneSetName { get { return _previousSceneSetName; } }
        public string CurrentSceneSetName { get { return _currentSceneSetName; } }

        /// <summary>
        /// Registers a scene with the scene manager.
        /// </summary>
        public void RegisterScene(string sceneName, GameScene sceneData)
        {
            // Overwrite existing scene if necessary
            GameScene value = GetScene(sceneName);
            if (value != null)
            {
                _registeredScenes.Remove(sceneName);
            }
            _registeredScenes.Add(sceneName, sceneData);
        }
        /// <summary>
        /// Gets a registered scene.  Return null if not registered.
        /// </summary>
        public GameScene GetScene(string sceneName)
        {
            GameScene value;
            _registeredScenes.TryGetValue(sceneName, out value);
            return value;
        }

        /// <summary>
        /// Sets the current scene set.  A scene set defines the scenes that should be loaded or active.
        /// Scenes within a set will be loaded and unloaded as necessary to enforce the set definition.
        /// </summary>
        public void SetCurrentSceneSet(string setName)
        {
            _previousSceneSetName = _currentSceneSetName;
            _currentSceneSetName = setName;
            // An unknown name starts an empty set, as DefineSceneState would, so every scene is
            // taken down. States defined later for the set are seen, because the same object is
            // shared.
            if (!_sceneStateSets.TryGetValue(setName, out _currentStateSet))
                _sceneStateSets.Add(setName, _currentStateSet = new GameSceneStateSet());

            // The next Update calls walk every scene toward this set's states.
            _stateSetUpToDate = false;
        }
        /// <summary>
        /// Adds a scene state to the current scene set.
        /// </summary>
        public void DefineSceneState(string setName, string sceneName, GameSceneState sceneState)
        {
            // Find existing sceneSet or create a new one
            GameSceneStateSet sceneSet;
            // Sets are created on first definition.
            if (!_sceneStateSets.TryGetValue(setName, out sceneSet))
            {
                sceneSet = new GameSceneStateSet();
                _sceneStateSets.Add(setName, sceneSet);
            }

            sceneSet.AddSceneState(sceneName, sceneState);
        }

        /// <summary>
        /// Gets the target scene state for the current scene set.
        /// </summary>
        public GameSceneState GetTargetSceneState(string sceneName)
        {
            if (_currentStateSet != null)
            {
                return _currentStateSet.GetSceneState(sceneName);
            }
            return GameSceneState.Unloaded;
        }

        /// <summary>
        /// Performs updates to enforce the current scene set.
        /// </summary>
        public void Update(float deltaSeconds)
        {
            // Runs in two phases. Scenes outside the new set are taken down first. Only when none
            // of them still needs a step are scenes inside the set brought up. The flag stays
            // false until a full pass finds every scene at its target.
            if (!_stateSetUpToDate)
            {
                bool hasTransitioningScenes = false;
                // Update all scenes that no longer belong in the current scene set.
                hasTransitioningScenes = UpdateSceneSet(false);

                // Update any addition to the scene within the current scene set.
                if (!hasTransitioningScenes)
                    hasTransitioningScenes = UpdateSceneSet(true);

                if (!hasTransitioningScenes)
                    _stateSetUpToDate = true;
            }

            // For each scene, update it into compliance with the state of all scenes.
            foreach(KeyValuePair<string,GameScene> pair in _registeredScenes)
            {
                GameScene scene = pair.Value;
                // Every registered scene ticks each frame regardless of the set. This ticking is
                // what advances loading and transitions started above.
                scene.Update(deltaSeconds);
            }
        }

        /// <summary>
        /// Updates a scene set and initiates transitions.  Transitions only require one scene within
        /// the set to make a transition.  All other scenes will update to a state of their prerequisities
        /// are met.
        /// </summary>
        private bool UpdateSceneSet(bool withinCurrentSet)
        {
            // Returns true while any scene is off target. Each call moves each scene at most one
            // step.
            bool hasTransitioningScenes = false;
            // For each scene, update it into compliance with the scene set.
            foreach (KeyValuePair<string, GameScene> pair in _registeredScenes)
            {
                // Skip all scenes no a part of the set if updating the set. 
                if (withinCurrentSet && !_currentStateSet.ContainsScene(pair.Key))
                    continue;

                // Skip all scenes within the set if not updating the set.
                if (!withinCurrentSet && _currentStateSet.ContainsScene(pair.Key))
                    continue;

                GameScene scene = pair.Value;
                
                GameSceneState targetState = _currentStateSet.GetSceneState(pair.Key);

                // If the scene is already in it's target state, skip the scene.
                if (targetState == scene.SceneState)
                    continue;

                // Initiate a transition if necessary.
                hasTransitioningScenes = true;
                // A scene mid-transition stops this pass. Scenes later in dictionary order wait
                // until it finishes, and the true result makes Update try again next frame.
                if (scene.IsTransitioning)
                    break;

                // Initiate a scene state change where necessary.
                switch (targetState)
                {
                    // Each step happens on its own call: Load first, then Activate on a later
                    // Update once loading has finished. Load while already Loading changes
                    // nothing, because the state is unchanged.
                    case GameSceneState.Activated:
                        if (!scene.IsLoaded)
                        {
                            scene.Load();
                        }
                        else if(!scene.IsActivated)
                        {
                            scene.Activate();
                        }
                        break;
                    case GameSceneState.Loaded:
                        if (scene.IsActivated)
                        {
                            scene.Deactivate();
                        }
                        else if(!scene.IsLoaded)
                        {
                            scene.Load();
                        }
                        break;
                    // Deactivation always comes before Unload, one step per Update call.
                    case GameSceneState.Unloaded:
                        if (scene.IsActivated)
                        {
                            scene.Deactivate();
                        }
                        else if (scene.IsLoaded)
                        {
                            scene.Unload();
                        }
                        break;
                    default:
                        break;
                }
            }
            return hasTransitioningScenes;
        }
    }
}
