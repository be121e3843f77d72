/*
 * Pooled row for one balance entry that shows its referrer id and formatted value. It highlights
 * the row whose referrer matches the global ReferrerId. On click it raises the FSM event
 * OnBalanceItemClick with that referrer as a long.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Lists;
using ZalmeNo.Internal.Proto.Stellar;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SolreTec.RocketGameMobile
{
    public class MobileLobbyBalanceItem : MonoBehaviour, IPoolableItem<PBalance>, IPointerClickHandler
    {
        [SerializeField] private TMP_Text _tReferrerId;
        [SerializeField] private TMP_Text _tBalance;
        [SerializeField] private GameObject _selected;
        
        private long _referrerId;
        public GameObject GameObject => gameObject;

        public void SetData(PBalance data, int index)
        {
            // Kept so the click handler can report the entry without holding the data object.
            _referrerId = (long)data.Referrer;

            _tReferrerId.text = data.Referrer.ToString();
            _tBalance.text = GameUtils.FormatValue(data.Value, data.ValueFormat, data.Currency);
            _selected.SetActive((long)data.Referrer == GlobalModelFields.ReferrerId);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Settings.Fsm.Invoke("OnBalanceItemClick", _referrerId);
        }
    }
}
