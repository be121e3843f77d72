/*
 * A grid cell that keeps its grid coordinate and a serialized list of neighbour links. It exposes
 * those links as a lookup keyed by direction. The lookup is built once, either in Awake or on the
 * first read of Near, whichever happens first. Hit does nothing here; GridNail overrides it with a
 * hit animation.
 */
using System.Collections.Generic;
using org.ElvoMex.Core;
using UnityEngine;

namespace SolreTec.Plinko.Views.GridObjects {
    public class AGridObject : MonoBehaviourTool {
        [SerializeField] private Vector2Int _position;
        [SerializeField] internal PathfinderItem[] NearArray;

        public Vector2Int Position => _position;

        /// <summary>
        /// The getter builds the dictionary on demand, so a read that comes before this object's
        /// Awake still gets a filled lookup.
        /// </summary>
        public IReadOnlyDictionary<PathfinderItem.Directions, PathfinderItem> Near {
            get {
                if (!_nearInited) {
                    InitNear();
                }
                return _near;
            }
        }

        private Dictionary<PathfinderItem.Directions, PathfinderItem> _near;
        private bool _nearInited;

        private void InitNear() {
            if (_nearInited) {
                return;
            }
            _near = new Dictionary<PathfinderItem.Directions, PathfinderItem>(NearArray.Length);
            foreach (var item in NearArray) {
                // The indexer assignment means a later entry with the same direction overwrites an
                // earlier one instead of throwing.
                _near[item.Direction] = item;
            }
            _nearInited = true;
        }
        public AGridObject() {
            AddAwake(AwakeThis);
        }
        
        private void AwakeThis() {
            InitNear();
        }

        public virtual void Hit() {
            
        }
    }
}
