using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace PrivaLix.Spatial
{
    /// <summary>
    /// Used internally to manage spatial index cells
    /// </summary>
    class GridInfo
    {
        // area rectangle assigned to this grid region
        public Rectangle GridRect;

        // list of items residing inside this grid region
        public List<SpatialItem> GridItems;

        /// <summary>
        /// Sets up a new spatial index grid cell
        /// </summary>
        public GridInfo(int x, int y, int width, int height)
        {
            GridRect = new Rectangle(x, y, width, height);
            GridItems = new List<SpatialItem>(32);
        }
    }

    /// <summary>
    /// SpatialIndex contains a collection of SpatialItems for efficient region querying
    /// 
    /// Basic Functionality:
    ///     Items whose AABB fits within the cell size are distributed to the grid cells containing their corners
    ///     Items are moved to an overflow list if their AABB is wider or taller than a grid cell
    ///     Items are moved to an overflow list if their SpatialType is Dynamic
    /// </summary>
    public class SpatialIndex
    {
        // constants
        private const int DEFAULT_GRID_CELL_WIDTH = 256;
        /// <summary>
        /// The default cell size is 256 by 256.
        /// </summary>
        private const int DEFAULT_GRID_CELL_HEIGHT = 256;

        // cumulative list of all spatial items entered into the index
        List<SpatialItem> _itemList;

        // grid cell size
        int _gridCellWidth = DEFAULT_GRID_CELL_WIDTH;
        int _gridCellHeight = DEFAULT_GRID_CELL_HEIGHT;

        // grid cell collection
        List<GridInfo> _gridList;

        // collection of items that didn't fit into the grid system, but their parent index
        List<SpatialItem> _overflowList;

        /// <summary>
        /// Set up a spatial index with the given configuration
        /// </summary>
        /// <param name="gridAllocation">Number of total grid cells to preallocate</param>
        /// <param name="itemAllocation">Maximum number of items in all cells</param>
        /// <param name="overflowAllocation">Maximum number of items forced into the overflow buffer</param>
        public SpatialIndex(int gridAllocation, int itemAllocation, int overflowAllocation)
        {
            _gridList = new List<GridInfo>(gridAllocation);
            _itemList = new List<SpatialItem>(itemAllocation);
            _overflowList = new List<SpatialItem>(overflowAllocation);

            _gridCellWidth = DEFAULT_GRID_CELL_WIDTH;
            _gridCellHeight = DEFAULT_GRID_CELL_HEIGHT;
        }

        /// <summary>
        /// Set up a spatial index with a custom grid cell size and default allocations
        /// </summary>
        /// <param name="gridCellWidth">Width of the grid cells</param>
        /// <param name="gridCellHeight">Height of the grid cells</param>
        public SpatialIndex(int gridCellWidth, int gridCellHeight)
        {
            _gridList = new List<GridInfo>(32);
            _itemList = new List<SpatialItem>(256);
            _overflowList = new List<SpatialItem>(32);

            _gridCellWidth = gridCellWidth;
            _gridCellHeight = gridCellHeight;
        }

        #region Public Properties
        public int GridCellWidth
        {
            get { return _gridCellWidth; }
        }

        public int GridCellHeight
        {
            get { return _gridCellHeight; }
        }

        /// <summary>
        /// Gets the total number of items in this index
        /// </summary>
        public int ItemCount
        {
            get { return _itemList.Count; }
        }
        #endregion

        /// <summary>
        /// Adds an item without performing any checks. Useful during spatial index reconstruction
        /// </summary>
        public void AddItemUnsafe(SpatialItem item)
        {
            // Skips the duplicate check and grid placement. The item always goes to the overflow
            // list, so every query tests it. Adding the same item twice makes it appear twice in
            // results.
            item.OwningIndex = this;
            _itemList.Add(item);
            _overflowList.Add(item);
        }

        /// <summary>
        /// Add an item if it doesn't already exist in the index. Inserted into grid if possible,
        /// otherwise inserted into overflow list
        /// </summary>
        public void AddItem(SpatialItem item)
        {
            // don't count duplicates
            if (_itemList.Contains(item))
            {
                // The duplicate check is a linear search over all items.
                return;
            }

            // attach a reference to this spatial item's owner
            item.OwningIndex = this;

            // add item into total collection
            _itemList.Add(item);

            // dynamic items always go to the overflow list and are not inserted into grid cells
            if (item.SpatialType == SpatialItemType.Dynamic)
            {
                // Overflow items are tested against their current bounding rect at query time.
                // Grid items stay in the cells chosen at insertion, so a static item whose rect
                // changes must be removed and added again.
                _overflowList.Add(item);
                return;
            }

            // if the bounding rect indicates any dimension is larger than the default cell size, add it to the overflow list and don't
            // bother checking cells
            if (item.BoundingRect.Width > _gridCellWidth || item.BoundingRect.Height > _gridCellHeight)
            {
                // Only items no wider and no taller than a cell go into the grid. Such an item
                // spans at most 2 by 2 cells, so its four corners reach every cell it overlaps.
                _overflowList.Add(item);
                return;
            }

            // the bounding rect of the item can be fit into a grid cell, so separate into cells
            _AddItemToGridContainingPoint(item, item.BoundingRect.Left, item.BoundingRect.Top);
            // Right and Bottom lie just past the rect, so an item ending exactly on a cell edge is
            // also listed in the next cell. Corners that fall in the same cell add the item only
            // once.
            _AddItemToGridContainingPoint(item, item.BoundingRect.Right, item.BoundingRect.Top);
            _AddItemToGridContainingPoint(item, item.BoundingRect.Left, item.BoundingRect.Bottom);
            _AddItemToGridContainingPoint(item, item.BoundingRect.Right, item.BoundingRect.Bottom);
        }

        /// <summary>
        /// Add an item to a grid cell containing a specified point, creating the grid cell if necessary. Does not
        /// handle Overflow collection checks and thus does not run any dimension checks against that cell grid limit
        /// </summary>
        private void _AddItemToGridContainingPoint(SpatialItem item, int x, int y)
        {
            // search grid to look for a cell that contains this point. we are assuming that by design, a given point cannot
            // lie within more than one cell
            GridInfo info = null;

            // Linear search over all cells, so insert cost grows with the number of cells created.
            for (int i = _gridList.Count, j = 0; j < i; j++)
            {
                if (_gridList[j].GridRect.Contains(x, y))
                {
                    info = _gridList[j];
                    break;
                }
            }

            // if there's no appropriate cell found, allocate a new one
            if (info == null)
            {
                // Integer division truncates toward zero, so negative coordinates are floored by
                // hand. With width 256, x of -1 or -256 gives cell -256, and x of -257 gives -512.
                int cellX = (x >= 0
                    ? (x / _gridCellWidth) * _gridCellWidth
                    : ((x + 1 - _gridCellWidth) / _gridCellWidth) * _gridCellWidth);
                int cellY = (y >= 0
                    ? (y / _gridCellHeight) * _gridCellHeight
                    : ((y + 1 - _gridCellHeight) / _gridCellHeight) * _gridCellHeight); 
                    
                // Cells are created on demand and never removed, even when emptied.
                info = new GridInfo(cellX, cellY, _gridCellWidth, _gridCellHeight);
                _gridList.Add(info);
            }

            // finally, add this item to list if it hasn't been distributed there already
            if (!(info.GridItems.Contains(item)))
            {
                info.GridItems.Add(item);
            }
        }

        /// <summary>
        /// Removes an item from all internal lists and cells
        /// </summary>
        public void RemoveItem(SpatialItem item)
        {
            if (item != null)
            {
                // remove from all cells
                int cellCount = _gridList.Count;

                for (int i = 0; i < cellCount; i++)
                {
                    // Removal scans every cell because the index does not record which cells hold
                    // the item.
                    _gridList[i].GridItems.Remove(item);
                }

                // remove from overflow list
                _overflowList.Remove(item);

                // remove from all items
                _itemList.Remove(item);

                // remove its index reference
                item.OwningIndex = null;
            }
        }

        /// <summary>
        /// Retrieve a collection of items whose bounding rects intersect a supplied rect
        /// </summary>
        /// <param name="intersectedItems">Return list for output</param>
        /// <param name="collisionRect">Region to test against</param>
        public void GetItemsInRect(ref List<SpatialItem> intersectedItems, Rectangle collisionRect)
        {
            // clear input collection
            intersectedItems.Clear();

            // the overflow list must always be iterated over, since it is not guaranteed to have all spatial items detectable via the cell grid.
            // this is more of a fallback system rather than a guarantee of high performance, so hinting at the dynamic state of spatial items
            // is of paramount importance ("if the object will be at least partially inside the index, don't register it with a grid cell, and
            // register it as always being in the overflow")
            int overflowCount = _overflowList.Count;
            // The caller's list is cleared before filling. An item listed in several cells that
            // all meet the rect is added once.
            // Rectangle.Intersects does not count rects that only touch at an edge.
            bool bIntersects = false;

            for (int i = 0; i < overflowCount; i++)
            {
                Rectangle boundingRect = _overflowList[i].BoundingRect;
                boundingRect.Intersects(ref collisionRect, out bIntersects);

                if (bIntersects)
                {
                    intersectedItems.Add(_overflowList[i]);
                }
            }

            // iterate over cells and add any items that intersect with input rect
            int cellCount = _gridList.Count;

            for (int cell = 0; cell < cellCount; cell++)
            {
                // check intersection first to avoid checks against items
                _gridList[cell].GridRect.Intersects(ref collisionRect, out bIntersects);

                // Cells that miss the rect are skipped without testing their items. Each item is
                // still tested on its own rect, since a corner on a cell edge can list it in a
                // cell it does not overlap.
                if (bIntersects)
                {
                    int itemCount = _gridList[cell].GridItems.Count;
                    
                    for (int item = 0; item < itemCount; item++)
                    {
                        // check item intersection with the input collision rect
                        _gridList[cell].GridItems[item].BoundingRect.Intersects(ref collisionRect, out bIntersects);

                        if (bIntersects && !intersectedItems.Contains(_gridList[cell].GridItems[item]))
                        {
                            // add to result list
                            intersectedItems.Add(_gridList[cell].GridItems[item]);
                        }
                    }
                }
            }
        }
    }
}
