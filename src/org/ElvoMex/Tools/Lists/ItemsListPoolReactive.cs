/*
 * Shows a model list field as pooled item components, rebuilt on start and whenever that field
 * changes. Subclasses name the field. RefreshList keeps one pooled item per entry, in order, and
 * passes each item its data and index.
 */
using System.Collections.Generic;
using org.ElvoMex.Core;
using SolreTec.ObjectPool;
using UnityEngine;

namespace org.ElvoMex.Tools.Lists
{
    public abstract class ItemsListPoolReactive<TItem, TData> : Binder where TItem : Component, IPoolableItem<TData>
    {
        [SerializeField] private TItem _itemPrefab;
        [SerializeField] private Transform _container;

        private readonly List<TItem> _items = new List<TItem>();
        private GameObjectPool<TItem> _pool;

        protected abstract string Field { get; }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind(Constants.OnChanged(Field), UpdateList);
            UpdateList();
        }

        protected virtual void UpdateList()
        {
            RefreshList(Model.GetList(Field, new List<TData>()));
        }

        protected void RefreshList(List<TData> data)
        {
            // The pool is created on the first refresh, under _container, or under this object
            // when none is set.
            _pool ??= new GameObjectPool<TItem>(_itemPrefab, _container ? _container : transform);
            // Extra items go back to the pool from the end; for example, 5 items and 3 entries
            // return the items at indices 4 and 3.
            while (_items.Count > data.Count)
            {
                _pool.Return(_items[^1]);
                _items.RemoveAt(_items.Count - 1);
            }
            while (_items.Count < data.Count)
            {
                _items.Add(_pool.Rent());
            }
            // Every refresh calls SetData on every item, whether its data changed or not.
            for (var i = 0; i < data.Count; i++)
            {
                _items[i].SetData(data[i], i);
            }
        }
    }
}
