/*
 * An item a SpatialIndex can hold, with bounds, an owning index and a Static or Dynamic kind.
 */
using Microsoft.Xna.Framework;

namespace PrivaLix.Spatial
{
	public interface SpatialItem
	{
		Vector2 Position { get; }
		Rectangle BoundingRect { get; }
		SpatialIndex OwningIndex { get; set; }
		SpatialItemType SpatialType { get; }
	}

	public enum SpatialItemType
	{
		Static,
		Dynamic
	}
}
