namespace PrivaLix.Animation
{
	// types of behavior when a sequence reaches its last keyframe
	public enum SequenceLoopType
	{
		None, // no looping
		Loop // go back to the beginning and play again
	}
}
