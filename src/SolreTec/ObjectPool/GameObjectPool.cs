/*
 * Recycles instances of one prefab under a fixed parent. Rent pops the most recently returned
 * instance, or instantiates a new one, and activates it; Return deactivates the item, reparents it
 * and pushes it back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.ObjectPool
{
    public class GameObjectPool<T> where T : Component
    {
        private readonly T _prefab;
        private readonly Transform _parent;
        private readonly Stack<T> _free = new Stack<T>();

        public GameObjectPool(T prefab, Transform parent)
        {
            _prefab = prefab;
            _parent = parent;
        }

        public void PreloadAsync(int count, int perFrame = 1)
        {
            // Instantiates within this call until the free stack holds count items; if it already
            // holds that many, nothing is created.
            for (var i = _free.Count; i < count; i++)
            {
                Return(Object.Instantiate(_prefab, _parent));
            }
        }

        public T Rent()
        {
            var item = _free.Count > 0 ? _free.Pop() : Object.Instantiate(_prefab, _parent);
            item.gameObject.SetActive(true);
            return item;
        }

        public void Return(T item)
        {
            item.gameObject.SetActive(false);
            item.transform.SetParent(_parent);
            _free.Push(item);
        }
    }
}
