namespace PrivaLix.Animation
{
	// state of a Sequence in terms of updating
	public enum SequencePlayState
	{
		/// <summary>
		/// Updater ticks only sequences in the Playing state.
		/// </summary>
		Stopped,
		Playing
	}
}
