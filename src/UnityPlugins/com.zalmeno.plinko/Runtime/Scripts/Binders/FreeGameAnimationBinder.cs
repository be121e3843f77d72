/*
 * Shows the free-game mode: it toggles an animator flag and the counter panel when the mode
 * changes, and writes the counter as "x{current}/{max}". The max is read once from the model's
 * FreeGamesDisplay on the first non-zero update of a round and kept until the mode turns off. With
 * a max of 10 and a new value of 7, the text reads x7/10.
 */
using org.ElvoMex.Core;
using TMPro;
using UnityEngine;

namespace SolreTec.Plinko {

    public class FreeGameAnimationBinder : Binder {
        [SerializeField] private Animator _animator;
        [SerializeField] private GameObject _freeGameAmountPanel;
        [SerializeField] private TextMeshProUGUI _freeGameAmount;

        private int _freeGamesMaxAmountValue;
        private bool _isFreeGamesMaxAmountSet;

        protected override void OnEnable() {
            base.OnEnable();

            _freeGameAmountPanel.SetActive(false);
        }

        protected override void BindOnStart() {
            AutoBind<bool>("OnIsFreeGameModeChanged", OnFreeGameSwitch);
            AutoBind<int>("OnFreeGamesDisplayChanged", CheckState);
        }

        private void OnFreeGameSwitch(bool freeGame) {
            _animator.SetBool("FreeGame", freeGame);
            _freeGameAmountPanel.SetActive(freeGame);
            if (!freeGame) {
                // Clearing the flag makes the next free-game round read its own max.
                _isFreeGamesMaxAmountSet = false;
            }
        }

        private void CheckState(int newVal) {
            if (newVal == 0) {
                // A zero count leaves the text as it was.
                return;
            }

            if (!_isFreeGamesMaxAmountSet) {
                _freeGamesMaxAmountValue = Model.GetInt("FreeGamesDisplay", 0);
                _isFreeGamesMaxAmountSet = true;

            }

            _freeGameAmount.text = $"x{newVal}/{_freeGamesMaxAmountValue}";
        }
    }
}
