/*
 * A menu that keeps an ordered list of items and one selected index, starting at zero. Moving the
 * selection calls OnUnselected on the old item, then OnSelected on the new one, then the selection
 * delegate with both. Decide calls OnChosen on the selected item and then the decision delegate.
 * Index zero counts as selected as soon as the first item is added.
 */
using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;

using PrivaLix.Actor;

namespace PrivaLix.Menu
{
    public class MenuActor : Actor.Actor
    {
        List<MenuItem> _menuItems;

        /// <summary>
        /// This defaults to 0. It can point past the end while the list is short, and
        /// GetSelectedItem then returns null.
        /// </summary>
        int _selectedItemIndex;

        public delegate void OnDecisionDelegate(MenuItem chosenItem);
        OnDecisionDelegate _decisionDelegate;

        public delegate void OnSelectionDelegate(MenuItem prevItem, MenuItem currItem);
        OnSelectionDelegate _selectionDelegate;

        /// <summary>
        /// This is the step size for ShiftNext and ShiftPrev. With 0 they have no effect, because
        /// the index never changes.
        /// </summary>
        int _shiftPivotIndex = 0;

        public MenuActor(string name, int initialCapacity) : base(name)
        {
            _menuItems = new List<MenuItem>(initialCapacity);
        }

        public int ItemCount { get { return _menuItems.Count; } }

        public void AddMenuItem(MenuItem menuItem)
        {
            // Duplicates are ignored, so an item holds at most one index.
            if (!_menuItems.Contains(menuItem))
            {
                _menuItems.Add(menuItem);

                // call selected delegate if necessary
                if (menuItem == GetSelectedItem())
                {
                    // Only an item that lands at the selected index gets this call, which with
                    // index 0 means the first item added. The delegate receives null as the
                    // previous item.
                    menuItem.OnSelected();

                    if (_selectionDelegate != null)
                        _selectionDelegate(null, menuItem);
                }
            }
        }

        public MenuItem GetMenuItem(int index)
        {
            return _menuItems[index];
        }

        public void SetDecisionDelegate(OnDecisionDelegate decisionDelegate)
        {
            _decisionDelegate = decisionDelegate;
        }

        public void SetSelectionDelegate(OnSelectionDelegate selectionDelegate)
        {
            // Assigning the delegate reports the current selection at once, with a null previous
            // item, so a listener added late still learns it.
            _selectionDelegate = selectionDelegate;

            // call selected delegate if necessary
            if (_selectionDelegate != null && GetSelectedItem() != null)
                _selectionDelegate(null, GetSelectedItem());
        }

        public MenuItem GetSelectedItem()
        {
            return (_selectedItemIndex < _menuItems.Count) ? _menuItems[_selectedItemIndex] : null;
        }

        public void SelectNext()
        {
            // Clamping keeps the index inside the list. At the last of five items, 4 + 1 clamps to
            // 4, and UpdateSelectedIndex sees no change.
            UpdateSelectedIndex((int)MathHelper.Clamp(_selectedItemIndex + 1, 0, ItemCount - 1));
        }

        public void SelectPrev()
        {
            UpdateSelectedIndex((int)MathHelper.Clamp(_selectedItemIndex - 1, 0, ItemCount - 1));
        }

        public void SetShiftPivotIndex(int pivotIndex)
        {
            _shiftPivotIndex = pivotIndex;
        }

        public void ShiftNext()
        {
            // rotation around pivot index
            int shiftedIndex = _selectedItemIndex + _shiftPivotIndex;

            // Example: with a pivot of 3 and five items, index 1 moves to 4. Index 3 would give 6,
            // which is past the end, so the selection stays put.
            if (shiftedIndex < ItemCount)
                UpdateSelectedIndex(shiftedIndex);
        }

        public void ShiftPrev()
        {
            // rotation around pivot index
            int shiftedIndex = _selectedItemIndex - _shiftPivotIndex;

            // This mirrors ShiftNext: index 4 with a pivot of 3 moves to 1, while index 2 would
            // give -1 and is ignored.
            if (shiftedIndex >= 0)
                UpdateSelectedIndex(shiftedIndex);
        }

        void UpdateSelectedIndex(int newSelection)
        {
            // When the indices are equal the method returns early, so no unselect, select or
            // delegate call fires for a move that lands on the same item.
            if (newSelection != _selectedItemIndex)
            {
                MenuItem prevItem = GetSelectedItem();

                // unselect previous option
                prevItem.OnUnselected();

                // The old item was captured before the index changes, so the delegate can be given
                // both items.
                _selectedItemIndex = newSelection;

                // select next option
                GetSelectedItem().OnSelected();

                // call selected delegate if necessary
                if (_selectionDelegate != null)
                    _selectionDelegate(prevItem, GetSelectedItem());
            }
        }
        /// <summary>
        /// This acts on whatever is selected at call time. The item's own OnChosen runs before the
        /// external delegate.
        /// </summary>
        public void Decide()
        {
            MenuItem item = GetSelectedItem();

            // make decision
            item.OnChosen();

            // call decision function if provided
            if (_decisionDelegate != null)
                _decisionDelegate(item);
        }
    }
}
