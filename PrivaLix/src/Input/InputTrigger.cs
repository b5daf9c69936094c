/*
 * Chooses the left or right trigger for InputMap's trigger mappings.
 */
namespace PrivaLix.Input
{
	public enum InputTrigger
	{
		Left,
		Right
	}
}
