/*
 * Names the nine cells of a three-by-three grid, listed row by row.
 */
namespace PrivaLix.Actor
{
	public enum FrameSpriteRegion
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		CenterLeft,
		CenterCenter,
		CenterRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}
}
