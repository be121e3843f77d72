/*
 * Binds an indexed component only after start and keeps Bind and Unbind strictly paired. The
 * _started and _bound flags make an enable before start do nothing, let BindOnStart do the first
 * bind, and let a disable undo only a bind that actually happened. Changing Index detaches from
 * the old index, and it reattaches under the new index only if the component was bound.
 */
using org.ElvoMex.Core;
using UnityEngine;

namespace SolreTec.Common.Tools.Indexing
{
    public abstract class AIndexedBinder : Binder, IIndexed
    {
        [SerializeField] private int _index;
        private bool _started;
        private bool _bound;

        protected AIndexedBinder()
        {
            AddEnable(BindIfStarted);
            AddDisable(UnbindIfBound);
        }

        public int Index
        {
            get => _index;
            set
            {
                if (_index == value)
                {
                    return;
                }
                var rebind = _bound;
                // Unbind runs while _index still holds the old value, so subclasses release the
                // keys they built from it.
                UnbindIfBound();
                _index = value;
                if (rebind)
                {
                    BindIfStarted();
                }
            }
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            _started = true;
            BindIfStarted();
        }

        protected virtual void Bind()
        {
        }

        protected virtual void Unbind()
        {
        }

        private void BindIfStarted()
        {
            if (!_started || _bound)
            {
                return;
            }
            _bound = true;
            Bind();
        }

        private void UnbindIfBound()
        {
            if (!_bound)
            {
                return;
            }
            _bound = false;
            Unbind();
        }
    }
}
