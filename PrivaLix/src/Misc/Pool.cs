using System;
using System.Collections.Generic;

namespace PrivaLix.Misc
{
    /// <summary>
    /// Reusable items made by a factory. The pool calls OnCreateByPool once on each item it makes
    /// and OnReleaseByPool on each item when it is cleared. An item handed out by GetFreeItem is
    /// in use until FlagFreeItem gives it back; when none is free, a new one is made.
    /// </summary>
    public class Pool<T> where T : class, IPoolItem
    {
        private Func<T> _factory;
        private List<T> _items;
        private List<T> _freeItems;

        public Pool(Func<T> factory)
        {
            _factory = factory;
            _items = new List<T>();
            _freeItems = new List<T>();
        }

        /// <summary>
        /// Every item the pool has made, free or in use. While the factory runs, Count is the new
        /// item's index.
        /// </summary>
        public List<T> Items { get { return _items; } }

        public void Preallocate(int count)
        {
            for (int i = 0; i < count; i++)
            {
                _freeItems.Add(CreateItem());
            }
        }

        public T GetFreeItem()
        {
            if (_freeItems.Count == 0)
            {
                return CreateItem();
            }

            T item = _freeItems[_freeItems.Count - 1];
            _freeItems.RemoveAt(_freeItems.Count - 1);
            return item;
        }

        public void FlagFreeItem(T item)
        {
            if (!_freeItems.Contains(item))
            {
                _freeItems.Add(item);
            }
        }

        public void Clear()
        {
            foreach (T item in _items.ToArray())
            {
                item.OnReleaseByPool();
            }
            _items.Clear();
            _freeItems.Clear();
        }

        private T CreateItem()
        {
            T item = _factory();
            _items.Add(item);
            item.OnCreateByPool();
            return item;
        }
    }
}
