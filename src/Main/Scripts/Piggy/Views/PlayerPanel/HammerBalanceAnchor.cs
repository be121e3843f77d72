/*
 * Publishes its own transform to the model under a key built from its Index and renames its
 * GameObject to match; Index 2 gives "P2HammerBalanceAnchor" and "hammer_balance_anchor_P2". The
 * entry is rewritten whenever Index is set, on enable, and again after a 0.1 wait on its Path.
 */
using org.ElvoMex.Core;
using static org.ElvoMex.Core.Settings;
using SolreTec.Common.Tools.Indexing;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class HammerBalanceAnchor : MonoBehaviourPath, IIndexed
    {
        private int _index;
        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            Model.Set($"P{_index}HammerBalanceAnchor", transform);
            gameObject.name = $"hammer_balance_anchor_P{Index}";
        }

        private void OnEnable()
        {
            Refresh();
            Path.StopPath();
            Path.Wait(0.1f).Action(Refresh);
        }
    }
}
