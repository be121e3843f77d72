/*
 * Shows only the child whose name equals the given state's enum name and hides every other child,
 * so all are hidden when none matches.
 */
using SolreTec.Piggy.Base;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class PiggyPlayerStateView : MonoBehaviour, IPiggyPlayerStateSubscriber
    {
        public void SetState(EPiggyPlayerStateType state)
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(child.name == state.ToString());
            }
        }
    }
}
