/*
 * Three horizontal alignments, with implicit values 0, 1 and 2.
 */
namespace PrivaLix.Actor
{
	public enum CounterSpriteAlignment
	{
		Left,
		Center,
		Right
	}
}
