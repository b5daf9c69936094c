/*
 * Chooses the left or right stick for InputMap's thumbstick mappings.
 */
namespace PrivaLix.Input
{
	public enum InputThumbstick
	{
		Left,
		Right
	}
}
