/*
 * Shows one player's winnings. For each GotScore event, a pooled FlyingScoreView flies from the
 * hammer anchor to the total label, and the total grows only when that label lands. The total
 * panel fades in, then hides once _showTotalScoreTime passes without a landing. Hiding triggers
 * money particles and a delayed balance animation, and the panel fades out while the number counts
 * down. A single Path timeline carries all these steps. _waitingToShow marks a queued fade-in, and
 * _isShowing marks the panel as fully shown. Panel alpha is mirrored into IncomePanelAlpha for the
 * buttons view. On disable, labels still in flight are returned and their value is applied to the
 * balance offset directly.
 */
using System;
using System.Collections.Generic;
using Coffee.UIExtensions;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using SolreTec.Common.GameComponents.BalanceOffsetLogic;
using SolreTec.Common.Tools.Indexing;
using SolreTec.ObjectPool;
using SolreTec.Piggy.Utils;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class PiggyPlayerIncomeView : AIndexedBinder
    {
        public const float FLY_UP_TIME = .3f;
        public const float FLY_TO_END_TIME = .55f;
        public const float FLY_STRAIGHT_TIME = .35f;

        public const float FLY_INTERVALS = .1f;

        public const float FLY_MONEY_TIME = .6f;

        public const float PING_TIME = .15f;
        
        private const float TOTAL_GOT_SCORE_SHOW_TIME = .3f;
        private const float TOTAL_GOT_SCORE_HIDE_TIME = .4f;
        private const float WAIT_BEFORE_TOTAL_GOT_SCORE_HIDE_TIME = .2f;

        [SerializeField] private CanvasGroup _textCanvas;
        [SerializeField] private TMP_Text _totalGotScoreText;
        [SerializeField] private TextAnimPinger _totalGotScorePinger;
        [SerializeField] private UIParticle _totalFlyEndParticles;

        /// <summary>
        /// The visible time counted from the last landing. The first show also waits an extra 0.25
        /// s.
        /// </summary>
        [SerializeField] private float _showTotalScoreTime = 2.5f;
        
        [Space]
        [SerializeField] private FlyingScoreView _addGotScoreTextPrefab;
        [SerializeField] private Transform _addGotScoreTextFlyEndPos;

        /// <summary>
        /// Labels currently in flight. Landing removes a label from this list, so DisableThis never
        /// returns a label a second time.
        /// </summary>
        private List<FlyingScoreView> _currentAddFlyScores = new List<FlyingScoreView>();
        /// <summary>
        /// The pool is created from the first valid particles container. It must exist before the
        /// first GotScore arrives, because OnGotScore rents from it directly.
        /// </summary>
        private GameObjectPool<FlyingScoreView> _addScoresPool;

        private Transform _particlesContainer;
        
        private bool _waitingToShow;
        private bool _isShowing;
        private long _totalGotScore;
        
        protected BalanceOffsetStorage BalanceOffsetStorage => 
            Model.Get<BalanceOffsetStorage>(CommonUtils.FieldBalance(Index, "BalanceOffsetStorage"));
        
        public PiggyPlayerIncomeView()
        {
            AddAwake(new System.Action[]
            {
                AwakeThis,
            });
            
            AddDisable(new System.Action[]
            {
                DisableThis,
            });
        }

        private void AwakeThis()
        {
            // The income panel starts hidden.
            _textCanvas.alpha = 0f;
            _totalGotScoreText.alpha = 1f;
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            
            AutoBind<Transform>("OnParticlesContainerChanged", OnChangeParticlesContainer);
            // This covers a container that already exists at start as well as later change events.
            OnChangeParticlesContainer(Model.Get<Transform>("ParticlesContainer", null));

            // Publishes the initial hidden alpha, so the buttons view starts fully visible.
            Model.Set(CommonUtils.Field(Index, "IncomePanelAlpha"), _textCanvas.alpha);
        }

        private void OnChangeParticlesContainer(Transform particlesContainer)
        {
            // A null or destroyed container is ignored. Later containers update only the stored
            // reference and keep the pool built from the first one.
            if (!particlesContainer)
                return;
            
            _particlesContainer = particlesContainer;

            if (_addScoresPool == null)
            {
                _addScoresPool = new GameObjectPool<FlyingScoreView>(_addGotScoreTextPrefab, particlesContainer);
            }
        }

        protected override void Bind()
        {
            base.Bind();
            
            Model.EventManager.Bind<long>(CommonUtils.Event(Index, "GotScore"), OnGotScore);
            Model.EventManager.Bind(CommonUtils.Event(Index, "HideScore"), HideScores);

            Model.EventManager.Bind("HideAllScores", HideScores);
        }

        protected override void Unbind()
        {
            Model.EventManager.UnBind<long>(CommonUtils.Event(Index, "GotScore"), OnGotScore);
            Model.EventManager.UnBind(CommonUtils.Event(Index, "HideScore"), HideScores);

            Model.EventManager.UnBind("HideAllScores", HideScores);
            
            base.Unbind();
        }

        private void OnGotScore(long win)
        {
            // Scores are dropped while the component is inactive, so no label is rented and no
            // total is added.
            if (!isActiveAndEnabled)
                return;
            
            FlyingScoreView addScores = _addScoresPool.Rent();
            _currentAddFlyScores.Add(addScores);
            
            addScores.Index = Index;
            
            Vector3 posFrom = Vector3.zero;
            Transform hammerBalanceAnchor = Model.Get<Transform>(CommonUtils.Field(Index, "HammerBalanceAnchor"));
            // If there is no anchor, the label starts at the world origin.
            if (hammerBalanceAnchor)
                posFrom = hammerBalanceAnchor.position;
            addScores.transform.position = posFrom;
            addScores.transform.localScale = Vector3.one;

            addScores.Scores = win;

            addScores.FlyUpAndCurve(_addGotScoreTextFlyEndPos, FLY_UP_TIME, FLY_TO_END_TIME, () => 
            {
                _totalGotScorePinger.ScalePingAnim(PING_TIME, PING_TIME, 1.1f);
            }, () => {
                // Remove fails when DisableThis has already cleared the list and returned the
                // label.
                if (_currentAddFlyScores.Remove(addScores))
                {
                    _addScoresPool.Return(addScores);
                }
                
                // The total counts a win only after its label lands.
                _totalGotScore += win;
                _totalGotScoreText.text = GetTotalGotScoreText(_totalGotScore);
                _totalFlyEndParticles.Play();
                
                // While the panel is shown, each landing restarts the hide countdown.
                if (_isShowing)
                    UpdateTimer();
            });

            // A fade-in is already queued, and its hide step will also cover this score.
            if (_waitingToShow)
                return;
            
            // This stops a pending hide timer or a running fade-out. A fade-out has already
            // cleared _isShowing, so the panel fades back in from its current alpha.
            Path.StopPath();

            if (!_isShowing)
            {
                _waitingToShow = true;

                // From a nearly hidden panel, the fade-in waits for the rise phase, so the panel
                // appears as the label starts to curve.
                if (_textCanvas.alpha < 0.05f)
                    Path.Wait(FLY_UP_TIME);
                
                AddShowTotalScoresToPath();
                // The first show stays 0.25 s plus _showTotalScoreTime after the fade-in ends.
                Path.Wait(.25f + _showTotalScoreTime).Action(HideTotalScores);
            }
        }
        
        private void UpdateTimer()
        {
            Path.StopPath();
            
            // The countdown restarts from zero. Any step still queued is discarded.
            Path.Wait(_showTotalScoreTime).Action(HideTotalScores);
        }

        private void HideScores()
        {
            if (!_isShowing)
                return;
            
            Path.StopPath();
            
            HideTotalScores();
        }

        private void AddShowTotalScoresToPath()
        {
            float startTextAlpha = _textCanvas.alpha;

            EasingPath.EasingLinear(Path.Action(() =>
            {
                // The alpha is re-read when the step runs, because an earlier Wait may have passed
                // since the method was called.
                startTextAlpha = _textCanvas.alpha;
                _totalGotScoreText.alpha = 1f;
                _totalGotScoreText.text = GetTotalGotScoreText(_totalGotScore);
                
            }), TOTAL_GOT_SCORE_SHOW_TIME, 0.0f, 1.0f,
            progress =>
            {
                _textCanvas.alpha = Mathf.Lerp(startTextAlpha, 1f, progress);
                Model.Set(CommonUtils.Field(Index, "IncomePanelAlpha"), _textCanvas.alpha);
            }).Action(() =>
            {
                // The flags only switch once the fade-in has completed.
                _isShowing = true;
                _waitingToShow = false;
            });
        }

        private void HideTotalScores()
        {
            float startTextAlpha = _textCanvas.alpha;
            
            // While labels are still flying, the current total is sent to the balance at once and
            // the panel stays visible. Later landings then start a new total.
            if (_currentAddFlyScores.Count > 0)
            {
                FlyMoneyParticlesToBalance(_totalGotScore);
                _totalGotScore = 0;
                
                UpdateTimer();
                return;
            }

            long wasScores = _totalGotScore;
            long wasScoresThreshold = _totalGotScore;

            EasingPath.EasingLinear(
                EasingPath.EasingLinear(Path.Action(() =>
                {
                    // This is cleared at the start of the fade-out, so a new score during the fade
                    // queues a fresh show and HideScores does nothing.
                    _isShowing = false;
                    
                    FlyMoneyParticlesToBalance(_totalGotScore);
                    
                    wasScores = _totalGotScore;
                    // The number first drops to 66% over 0.2 s (1000 becomes 660) and then falls
                    // to 0 during the 0.4 s fade. A value of 0 is shown as empty text.
                    wasScoresThreshold = (long)(_totalGotScore * .66f);
                    _totalGotScore = 0;
                }), WAIT_BEFORE_TOTAL_GOT_SCORE_HIDE_TIME, 0f, 1f, progress =>
                {
                    _totalGotScoreText.text = GetTotalGotScoreText((long)Mathf.Lerp(wasScores, wasScoresThreshold, progress));
                }), 
                TOTAL_GOT_SCORE_HIDE_TIME, 0.0f, 1.0f,
                progress =>
                {
                    _textCanvas.alpha = Mathf.Lerp(startTextAlpha, 0f, progress);
                    Model.Set(CommonUtils.Field(Index, "IncomePanelAlpha"), _textCanvas.alpha);
                    _totalGotScoreText.text = GetTotalGotScoreText((long)Mathf.Lerp(wasScoresThreshold, 0, progress));
                });
        }

        private void FlyMoneyParticlesToBalance(long balance)
        {
            // The particle count is the balance / 200, clamped to 3..8: 100 gives 3, 1000 gives 5
            // and 5000 gives 8.
            int count = System.Math.Clamp((int) (balance / 200), 3, 8);
            float scale = Model.GetFloat("PlayerListScale", 1f);
            Model.EventManager.Invoke(CommonUtils.Event(Index, "FlyMoneyParticles"), _addGotScoreTextFlyEndPos.position, FLY_MONEY_TIME, count, FLY_INTERVALS, scale);
            // The balance animation waits until the last particle launches. Five particles give a
            // delay of 4 * 0.1 = 0.4 s.
            float balanceAnimDelay = (count - 1) * FLY_INTERVALS;
            Model.EventManager.Invoke(CommonUtils.Event(Index, "AnimateBalanceOffsetChangeWithDelay"), Data.EPiggyBalanceOffset.TakeBetWin, balance, Index, balanceAnimDelay, FLY_MONEY_TIME);
        }
        
        private string GetTotalGotScoreText(long scores)
        {
            // Zero or negative values show empty text, so a cleared total leaves the label blank.
            if (scores <= 0)
                return string.Empty;
            
            return "+" + GameUtils.FormatValue(scores);
        }
        
        private void DisableThis()
        {
            // Non-positive indices skip all cleanup on disable.
            if (Index <= 0)
                return;
            
            Path.StopPath();

            if (_currentAddFlyScores.Count > 0)
            {
                foreach (FlyingScoreView currentAddFlyScore in _currentAddFlyScores)
                {
                    currentAddFlyScore.ResetAnimation();
                    _addScoresPool.Return(currentAddFlyScore);
                    // Wins still in flight are added to the total, so they reach the balance
                    // without animation.
                    _totalGotScore += currentAddFlyScore.Scores;
                }
                
                _currentAddFlyScores.Clear();
            }
            
            if (_totalGotScore > 0)
            {
                // The balance offset is changed directly, because the particle and balance
                // animations will not run while disabled.
                BalanceOffsetStorage.ChangeBalanceOffset(Data.EPiggyBalanceReason.BetWin, _totalGotScore, Index, false);
                _totalGotScore = 0;
            }

            _textCanvas.alpha = 0f;
            Model.Set(CommonUtils.Field(Index, "IncomePanelAlpha"), 0f);
            
            _isShowing = false;
            _waitingToShow = false;
        }
    }
}
