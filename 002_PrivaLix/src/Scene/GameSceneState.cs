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
		Unloading
	}
}
