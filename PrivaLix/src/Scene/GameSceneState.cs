namespace PrivaLix.Scene
{
	/// <summary>
	/// Loading and unloading stages of a scene, with transitional states between the stable ones.
	/// </summary>
	public enum GameSceneState
	{
		Unloaded,
		Loading,
		Loaded,
		Activating,
		Activated,
		Deactivating,
		Unloading,
		// The names the game's scene sets use: a foreground scene is active, a background one only loaded.
		Foreground = Activated,
		Background = Loaded
	}
}
