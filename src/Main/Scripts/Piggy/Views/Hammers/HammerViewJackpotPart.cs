/*
 * Shows a jackpot celebration on one hammer: rays, sparkles, a back glow and jackpot text grow in
 * while the hammer shadow shrinks, then hold, then fade out. It reacts only to game events whose
 * Place matches its Index. A Jackpot always plays; a GlobalJackpot plays only when the event token
 * equals the token service's token, and the two use separate hold times. Each run stops the
 * current Path and chains show, wait and hide onto it. ResetView is bound to the indexed
 * "ResetHammerView" event and also runs on Bind and OnShow; it clears everything at once.
 */
using System;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Tools.Indexing;
using SolreTec.Piggy.Models.Player;
using SolreTec.Piggy.Views.PlayerPanel;
using TMPro;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Tools.Anims.AnimCore;
using SolreTec.Common.GameComponents.GameEvent;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Views.Hammers
{
    public class HammerViewJackpotPart : PlayerOuterElementAbstract
    {
        [SerializeField]
        private RectTransform _raysParticlesGlow;

        [SerializeField]
        private ParticleSystem _sparclesParticlesGlow;

        [SerializeField]
        private Image _hammerBackGlow;

        [SerializeField]
        private TMP_Text _jackpotText;

        [SerializeField]
        private Image _hammerShadow;

        /// <summary>
        /// Hold between the show easing and the hide for a local Jackpot; _showGlobalJackpotTime
        /// plays the same role for a GlobalJackpot.
        /// </summary>
        [SerializeField]
        private float _showJackpotTime = 2.25f;

        [SerializeField]
        private float _showGlobalJackpotTime = 3.25f;

        private const float SHOW_JACKPOT_ON_BREAK_TIME = 0.4f;
        private const float HIDE_JACKPOT_TIME = 0.25f;

        private const float
            WAIT_AFTER_HIDE_JACKPOT_TIME = 0.15f;

        protected override void BindOnStart()
        {
            base.BindOnStart();
            // Unlike the "ResetHammerView" binding, this subscription is made in BindOnStart and
            // is not undone in Unbind.
            AutoBind<MwGameEvent>(nameof(OnGameEvent), OnGameEvent);
        }

        protected override void Bind()
        {
            Model.EventManager.Bind(CommonUtils.Event(Index, "ResetHammerView"), ResetView);

            ResetView();

            base.Bind();
        }

        protected override void Unbind()
        {
            base.Unbind();
            Model.EventManager
                .UnBind(CommonUtils.Event(Index, "ResetHammerView"), ResetView);
        }

        protected override void OnShow()
        {
            base.OnShow();
            ResetView();
        }
        
        private void ResetView()
        {
            _raysParticlesGlow.gameObject.SetActive(false);
            _sparclesParticlesGlow.gameObject.SetActive(false);
            _jackpotText.gameObject.SetActive(false);
            HideJackpotInstant();
        }

        private void OnGameEvent(MwGameEvent ev)
        {
            if (ev.Place != Index) return;

            switch (ev.Type)
            {
                case EGameEventType.Jackpot:
                    ShowJackpotAnimation(_showJackpotTime);
                    break;

                case EGameEventType.GlobalJackpot:
                    if (ev.Token.Equals(org.ElvoMex.Tools.GlobalModelFields.Services.TokenService.Token))
                        ShowJackpotAnimation(_showGlobalJackpotTime);
                    
                    break;
            }
        }

        private void ShowJackpotAnimation(float showTime)
        {
            // StopPath drops any show or hide still running, so the three calls below build a
            // fresh chain: the show easing, a hold for showTime, then the hide easing.
            Path.StopPath();
            ShowJackpot();
            Path.Wait(showTime);
            HideJackpot();
        }

        private void ShowJackpot()
        {
            // The first Action puts every element in its start state before the easing from 0 to 1
            // drives it: text transparent, glow and rays at zero scale, sparkles cleared.
            EasingPath.EasingLinear(Path.Action(() =>
                {
                    _jackpotText.gameObject.SetActive(true);
                    _jackpotText.color = _jackpotText.color.SetA(0);
                    _hammerBackGlow.transform.localScale = Vector3.zero;
                    _hammerBackGlow.gameObject.SetActive(true);
                    _raysParticlesGlow.gameObject.SetActive(true);
                    _raysParticlesGlow.localScale = Vector3.zero;
                    _sparclesParticlesGlow.Clear();
                    _sparclesParticlesGlow.gameObject.SetActive(true);
                }), SHOW_JACKPOT_ON_BREAK_TIME, 0, 1,
                    progress =>
                    {
                        var invProgress = 1 - progress;
                        // BackEaseOut receives elapsed time progress * duration over that same
                        // duration, so it maps linear progress onto an overshooting curve; at
                        // progress 0.5 it is evaluated at 0.2 of 0.4.
                        var backScaleProgress = EasingTo.BackEaseOut(progress * SHOW_JACKPOT_ON_BREAK_TIME, 0, 1,
                            SHOW_JACKPOT_ON_BREAK_TIME);
                        _jackpotText.color = _jackpotText.color.SetA(progress);
                        _hammerShadow.transform.localScale = new Vector3(invProgress, invProgress, invProgress);
                        _hammerBackGlow.transform.localScale =
                            new Vector3(backScaleProgress, backScaleProgress, backScaleProgress);

                        _raysParticlesGlow.localScale = new Vector3(backScaleProgress, backScaleProgress,
                            backScaleProgress);
                    })
                ;
        }

        private void HideJackpot()
        {
            // Set inside the first Action and read by the progress callback, which comes after
            // that Action in the chain.
            var needShadowAnimation = false;
            EasingPath.EasingLinear(Path
                    .Action(() =>
                    {
                        // In the code shown, only ShowJackpot moves the shadow away from scale 1,
                        // so the shadow is snapped to zero and regrown only after a show; after
                        // HideJackpotInstant it stays at 1.
                        if (_hammerShadow.transform.localScale.x != 1)
                        {
                            _hammerShadow.transform.localScale = Vector3.zero;
                            needShadowAnimation = true;
                        }

                        _sparclesParticlesGlow.gameObject.SetActive(false);
                    }), HIDE_JACKPOT_TIME,
                    1, 0,
                    progress =>
                    {
                        // Here progress runs from 1 down to 0, so text alpha and the glow and ray
                        // scales fall while invProgress rises and drives the shadow back up.
                        var invProgress = 1 - progress;
                        _jackpotText.color = _jackpotText.color.SetA(progress);
                        _hammerBackGlow.transform.localScale = new Vector3(progress, progress, progress);

                        _raysParticlesGlow.localScale = new Vector3(progress, progress,
                            progress);
                        if (needShadowAnimation)
                        {
                            var shadowScale = EasingTo.BackEaseOut(invProgress * HIDE_JACKPOT_TIME, 0, 1,
                                HIDE_JACKPOT_TIME);
                            _hammerShadow.transform.localScale = new Vector3(shadowScale, shadowScale, shadowScale);
                        }
                    })
                .Action(() =>
                {
                    _jackpotText.gameObject.SetActive(false);
                    _hammerBackGlow.gameObject.SetActive(false);
                    _raysParticlesGlow.gameObject.SetActive(false);
                })
                .Wait(WAIT_AFTER_HIDE_JACKPOT_TIME);
        }

        private void HideJackpotInstant()
        {
            Path.StopPath();
            _jackpotText.gameObject.SetActive(false);
            _hammerBackGlow.gameObject.SetActive(false);
            _raysParticlesGlow.gameObject.SetActive(false);
            // Restores the shadow's resting scale of 1, which HideJackpot checks to decide whether
            // the shadow needs its regrow animation.
            _hammerShadow.transform.localScale = Vector3.one;
            _sparclesParticlesGlow.gameObject.SetActive(false);
        }
    }
}
