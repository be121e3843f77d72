/*
 * Pools items per prefab: each prefab key has its own stack of free items, and getItem turns a
 * freshly instantiated prefab into the item component that is stored. Rent places the item under
 * the caller's parent, while Return parks it inactive under the pool's parent. Return must get the
 * same prefab that Rent used, or the item lands in a different stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.ObjectPool
{
    public class PoolObjectList<TKey, TItem> where TKey : Component where TItem : Component
    {
        private readonly Transform _parent;
        private readonly Func<TKey, TItem> _getItem;
        private readonly Dictionary<TKey, Stack<TItem>> _free = new Dictionary<TKey, Stack<TItem>>();

        public PoolObjectList(Transform parent, Func<TKey, TItem> getItem)
        {
            _parent = parent;
            _getItem = getItem;
        }

        public TItem Rent(TKey prefab, Transform parent)
        {
            var item = _free.TryGetValue(prefab, out var free) && free.Count > 0
                ? free.Pop()
                : _getItem(UnityEngine.Object.Instantiate(prefab, parent));
            item.transform.SetParent(parent);
            item.gameObject.SetActive(true);
            return item;
        }

        public void Return(TKey prefab, TItem item)
        {
            item.gameObject.SetActive(false);
            item.transform.SetParent(_parent);
            if (!_free.TryGetValue(prefab, out var free))
            {
                _free[prefab] = free = new Stack<TItem>();
            }
            free.Push(item);
        }
    }
}
