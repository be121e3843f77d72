/*
 * Exposes an item's GameObject and lets a caller pass it data together with an index.
 */
using UnityEngine;

namespace org.ElvoMex.Tools.Lists
{
    public interface IPoolableItem<in TData>
    {
        GameObject GameObject { get; }

        void SetData(TData data, int index);
    }
}
