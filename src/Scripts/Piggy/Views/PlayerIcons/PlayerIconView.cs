/*
 * Shows one player icon as a timed animation. SetData stores the icon data, sets the client-type
 * skin and hammer index, and fills in or hides the reward plate. ResetGraphic stops any running
 * sequence and hides the icon. ShowIcon then chains steps on the inherited Path: fade in, hammer
 * hit, particles, the reward plate if there is a win, a hold, then fade out and the caller's
 * callback. ShowIcon reads the data stored by SetData, so SetData must be called first.
 */
using System;
using System.Collections.Generic;
using Coffee.UIExtensions;
using SolreTec.Common.GameComponents.Skin;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Piggy.Colors;
using SolreTec.Piggy.Tools.Anims;
using SolreTec.Piggy.Utils;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerIcons
{
    public class PlayerIconView : org.ElvoMex.Core.MonoBehaviourPath
    {
        [SerializeField] private CanvasGroup _iconCanvas;
        [SerializeField] private ImageClientTypeSkinned _iconImage;
        [SerializeField] private ImageSpriteSkinned _hammerImage;
        
        [SerializeField] private Animator _hammerAnimator;
        [SerializeField] private UIParticle _hitParticles;
        
        [Space]
        [SerializeField] private GameObject _rewardPlate;
        [SerializeField] private org.ElvoMex.Tools.Anims.AnimCore.AxAnim _rewardPlateAnim;
        [SerializeField] private TMP_Text _rewardText;

        /// <summary>
        /// Compared with Win in the same units: at or above this sum the icon holds for 4 seconds
        /// after the hit instead of 1.75.
        /// </summary>
        [SerializeField] private long _bigWinMinSum = 10000;

        private const string IDLE = "idle";
        private const string HIT = "hit";
        
        /// <summary>
        /// Maps each state name to its animator hash and duration. The hit state's duration is
        /// WAIT_AFTER_SHOW_TIME, so ShowIcon waits 0.2 s after starting the hit before it plays the
        /// particles.
        /// </summary>
        private static readonly Dictionary<string, AnimationStateData> _animations = new Dictionary<string, AnimationStateData>
        {
            {IDLE, new AnimationStateData(IDLE, 0f)},
            {HIT, new AnimationStateData(HIT, WAIT_AFTER_SHOW_TIME)},
        };
        
        private const float SHOW_ICON_TIME = 0.1f;
        private const float WAIT_AFTER_SHOW_TIME = 0.2f;
        private const float WAIT_AFTER_HIT_TIME = 1.75f;
        private const float WAIT_AFTER_HIT_BIG_WIN_TIME = 4f;
        private const float HIDE_ICON_TIME = 0.1f;
        
        /// <summary>
        /// Written by SetData and read by ShowIcon to decide on the reward plate and on how long
        /// the icon holds.
        /// </summary>
        private MwIconPlaceData _lastData;
        
        public void SetData(MwIconPlaceData placeData)
        {
            _lastData = placeData;
            _iconImage.SetClientType(_lastData.ClientType);
            _hammerImage.Index = _lastData.Place;
            if (_lastData.Win > 0)
            {
                _rewardPlate.SetActive(true);
                if (string.IsNullOrEmpty(_lastData.Format))
                {
                    // Without a format string, Win is read as hundredths with two decimals: 1250
                    // becomes "+12.50", using the current culture's decimal separator.
                    _rewardText.text = $"+{_lastData.Win / 100d:F2}";
                }
                else
                {
                    // A null or empty currency is passed as an empty string, so the format always
                    // gets a currency value. The plus sign is added outside the format.
                    _rewardText.text = "+" + SmartFormat.Smart.Format(_lastData.Format,
                        string.IsNullOrEmpty(_lastData.Currency)
                            ? new org.ElvoMex.Core.Translation.TextFormatValueCur(_lastData.Win, "")
                            : new org.ElvoMex.Core.Translation.TextFormatValueCur(_lastData.Win, _lastData.Currency));
                }
                // The plate is shown for any positive win and hidden for zero or negative ones.
                return;
            }
            _rewardPlate.SetActive(false);
        }
        
        public void ResetGraphic()
        {
            // Stopping the path first keeps an earlier fade from setting the alpha again after it
            // is reset to 0.
            Path.StopPath();
            
            _iconCanvas.alpha = 0f;

            _rewardPlateAnim.Stop();
            _hitParticles.Stop();
        }

        public void ShowIcon(Action onHideAction = null)
        {
            // Discards any unfinished earlier sequence, so these steps do not queue up behind it.
            Path.StopPath();
            _rewardPlateAnim.Stop();
            
            _hammerAnimator.Play(_animations[IDLE].AnimationHash);

            // Timing for a normal win: 0.1 s fade in, 0.2 s wait, 0.2 s hit, 1.75 s hold and 0.1 s
            // fade out, 2.35 s in all. A big win holds for 4 s, making 4.6 s.
            Path
                .EasingLinear(SHOW_ICON_TIME, 0f, 1f, (float progress) =>
                {  
                    _iconCanvas.alpha = progress;
                })
                .Wait(WAIT_AFTER_SHOW_TIME)
                .Action(() =>
                {
                    _hammerAnimator.Play(_animations[HIT].AnimationHash);
                })
                .Wait(_animations[HIT].Duration)
                .Action(() =>
                {
                    _hitParticles.Play();
                    _hammerAnimator.Play(_animations[IDLE].AnimationHash);
                })
            ;

            if (_lastData.Win > 0)
            {
                // This step is added after the particle step, so the plate animation starts right
                // after the hit and runs during the hold.
                Path.Action(() =>
                {
                    _rewardPlateAnim.Play();
                });
            }
            
            if (_lastData.Win >= _bigWinMinSum)
            {
                Path.Wait(WAIT_AFTER_HIT_BIG_WIN_TIME);
            }
            else
            {
                Path.Wait(WAIT_AFTER_HIT_TIME);
            }
            
            Path.EasingLinear(HIDE_ICON_TIME, 1f, 0f, (float progress) =>
                {
                    _iconCanvas.alpha = progress;
                })
                .Action(() =>
                {
                    // PlayerIconsListView passes a callback here that frees the anchor and returns
                    // this view to its pool.
                    onHideAction?.Invoke();
                });
        }
    }
}
