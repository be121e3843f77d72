using System;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Piggy.Data;
using SolreTec.Piggy.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Views.Wheel
{
    /// <summary>
    /// Wheel that sways while idle, and for each queued bet spins, stops on a sector matching the
    /// bonus multiplier, highlights it and raises start and end events.
    /// </summary>
    public class PiggyWheelView : org.ElvoMex.Core.Binder
    {
        [SerializeField] private PiggyWheelStarsContainer _starsContainer;
        [SerializeField] private RectTransform _wheelSpinTransform;
        [Space]
        [SerializeField] private Image _wheelFrame;
        [SerializeField] private Sprite _wheelFrameActive;
        [SerializeField] private Sprite _wheelFrameDeactive;
        [Space]
        [SerializeField] private PiggyWheelSectorView[] _sectors;
        
        [SerializeField] private PiggyWheelActiveSectorBorder _horizontalWheelSectorBorder;
        [SerializeField] private PiggyWheelActiveSectorBorder _verticalWheelSectorBorder;
        private PiggyWheelActiveSectorBorder _currentWheelSectorBorder;
        
        
        [SerializeField] private PiggyWheelLightView[] _lights;
        
        
        [SerializeField] protected AnimationCurve _idleAnimationCurve;
        
        /// <summary>
        /// Idle sway covers ±10° around the current angle over 13 s, shaped by _idleAnimationCurve,
        /// and loops.
        /// </summary>
        private const float IDLE_WHEEL_TIME = 13f;
        private const float WHEEL_PROGRESS_DELTA = 10f;
        
        private const float BEFORE_SPIN_WHEEL_TIME = .2f;
        private const float WAIT_BEFORE_START_SPIN_TIME = .8f;
        private const float SPIN_WHEEL_TIME = 3.5f;
        
        /// <summary>
        /// Spin speed is one turn of -360° per FULL_SPIN_TIME, 900° per second; all spin angles are
        /// negative, so the wheel always turns one way.
        /// </summary>
        private const float ACCELERATION_TIME = .4f;
        private const float ACCELERATION_ANGLE = -120f;
        
        private const float WHEEL_ANGLE_THRESHOLD = -180;
        private const float FULL_SPIN_TIME = .4f;
        private const float FULL_CIRCLE_ANGLE = -360f;
        
        private const float DECELERATION_ADD_TIME = .3f;
        private const float SECTOR_SHIFT = 15f;

        private const float WAIT_AFTER_SPIN_TIME = 2.2f;
        private const float WAIT_AFTER_SPIN_END_TIME = 0.4f;
        private const float WAIT_BEFORE_HIGHLIGHT_TIME = .1f;
        private const float HIGHLIGHT_SECTOR_WAIT_TIME = 1.02f;
        
        private int SectorsCount => _sectors.Length;

        protected bool IsVertical { get; private set; }
        
        private bool _isCurrentlySpin;
        
        private readonly Queue<WheelSpinOptions> _wheelSpinOptions = new Queue<WheelSpinOptions>();
        private readonly List<int> _sectorsToChoose = new List<int>();
        
        private class WheelSpinOptions
        {
            public int Place;
            public long Win;
            public int Mult;
        }
        
        public PiggyWheelView()
        {
            AddAwake(AwakeThis);
        }
        
        private void AwakeThis()
        {
            _wheelFrame.sprite = _wheelFrameDeactive;
            
            foreach (var sector in _sectors)
            {
                sector.ResetGraphics();
            }

            foreach (var light in _lights)
            {
                light.ResetLight();
            }
            
            _horizontalWheelSectorBorder.ResetGraphics();
            _verticalWheelSectorBorder.ResetGraphics();
            
            StartIdleAnimation();
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            
            AutoBind<MwPiggyBetPlace>("ShowWheelSpinForBet", ShowWheelSpinForBet);
            AutoBind<bool>("OnIsVerticalOrientationChanged", OnGameOrientationChanged);
            
            // force is needed here: IsVertical starts false, so a false orientation would
            // otherwise return early and leave no border selected.
            SetGameOrientation(Model.Get("IsVerticalOrientation", false), true);
            
            _starsContainer.Init();
        }
        
        private void OnGameOrientationChanged(bool isVertical)
        {
            SetGameOrientation(isVertical, false);
        }

        private void SetGameOrientation(bool isVertical, bool force)
        {
            if (!force && isVertical == IsVertical)
            {
                return;
            }

            IsVertical = isVertical;
            
            if (isVertical)
            {
                OnSetVertical();
                return;
            }
            
            OnSetHorizontal();
        }
        
        protected void OnSetHorizontal()
        {
            // Resets the border being replaced so its highlight does not stay on.
            if (_currentWheelSectorBorder)
            {
                _currentWheelSectorBorder.ResetGraphics();
            }

            _currentWheelSectorBorder = _horizontalWheelSectorBorder;
        }

        protected void OnSetVertical()
        {
            if (_currentWheelSectorBorder)
            {
                _currentWheelSectorBorder.ResetGraphics();
            }

            _currentWheelSectorBorder = _verticalWheelSectorBorder;
        }
        
        private void StartIdleAnimation()
        {
            // The sway is centred on wherever the wheel last stopped, not on zero.
            var startSpinProgress = GetSpinProgressFixed;
            
            var startAngle = startSpinProgress - WHEEL_PROGRESS_DELTA;
            var endAngle = startSpinProgress + WHEEL_PROGRESS_DELTA;
            
            Path.StopPath();
            Path.Loop = true;
            Path.EasingLinear(IDLE_WHEEL_TIME, 0f, 1f, (progress) =>
            {
                var floatProgress = _idleAnimationCurve.Evaluate(progress);
                var progressValue = Mathf.Lerp(startAngle, endAngle, floatProgress);
                UpdateSpinProgress(progressValue);
            });
        }
        
        private void ResetBeforeSpin()
        {
            foreach (var sector in _sectors)
            {
                sector.ResetGraphics();
            }
            
            foreach (var light in _lights)
            {
                light.ResetLight();
            }
            
            if (_currentWheelSectorBorder)
            {
                _currentWheelSectorBorder.ResetGraphics();
            }
        }
        
        private void ShowWheelSpinForBet(MwPiggyBetPlace betPlace)
        {
            var spinOptions = new WheelSpinOptions()
            {
                Place = betPlace.Place,
                Win = betPlace.BonusWin,
                Mult = (int) betPlace.BonusMultiplier,
            };
            _wheelSpinOptions.Enqueue(spinOptions);

            CheckNextSpin();
        }
        
        /// <summary>
        /// Only one spin runs at a time; later bets wait in the queue and are chained from the end
        /// callback. Returns whether a spin started.
        /// </summary>
        private bool CheckNextSpin()
        {
            if (_wheelSpinOptions.Count == 0)
            {
                return false;
            }

            if (_isCurrentlySpin)
            {
                return false;
            }

            _isCurrentlySpin = true;
            var nextSpinOptions = _wheelSpinOptions.Dequeue();
            var sectorWithWin = GetRandomSectorWithMult(nextSpinOptions.Mult);
            
            _wheelFrame.sprite = _wheelFrameActive;
            Model.EventManager.Invoke("OnWheelSpinStart", nextSpinOptions.Place);
            
            ShowSpinToSector(sectorWithWin, () =>
            {
                _isCurrentlySpin = false;
                _wheelFrame.sprite = _wheelFrameDeactive;
                
                Model.EventManager.Invoke("OnWheelSpinEnd", nextSpinOptions.Place);
                
                // No spin left in the queue, so go back to the idle sway.
                if (!CheckNextSpin())
                {
                    StartIdleAnimation();
                }        
            });

            return true;
        }
        
        /// <summary>
        /// Multiplier per sector index; the same index drives StopSpin's angle and _sectors, so
        /// _sectors must follow this order.
        /// </summary>
        private static readonly int[] _wheelValues = { 5, 10, 2, 5, 10, 2, 5, 10, 2 };
        private int GetRandomSectorWithMult(int mult)
        {
            _sectorsToChoose.Clear();
            
            // A multiplier not on the wheel falls back to the nearest value: 7 gives 5, 8 gives
            // 10, 0 gives 2.
            if (!_wheelValues.Contains(mult))
            {
                var nearestValue = _wheelValues[0];
                
                for (var index = 1; index < _wheelValues.Length; index++)
                {
                    var currentValue = _wheelValues[index];
                    
                    if (currentValue != nearestValue
                        && Math.Abs(mult - currentValue) < Math.Abs(mult - nearestValue))
                    {
                        nearestValue = currentValue;
                    }
                }
                
                mult = nearestValue;
            }

            // Every sector with that value is a candidate, so the list is never empty; 10 gives
            // indices 1, 4 and 7.
            for (var index = 0; index < _wheelValues.Length; index++)
            {
                if (_wheelValues[index] == mult)
                {
                    _sectorsToChoose.Add(index);
                }
            }

            return CollectionUtils.RandomElement(_sectorsToChoose);
        }

        private void ShowSpinToSector(int needSector, Action onSpinEnd = null)
        {
            if (needSector < 0)
            {
                return;
            }
            
            ResetBeforeSpin();
            
            // StartSpin and StopSpin stop and rebuild Path, so this schedule runs on the path from
            // CreateNewPath. onSpinEnd fires 2.2 s after StopSpin starts, whether or not its
            // highlight steps have finished.
            CreateNewPath().Wait(BEFORE_SPIN_WHEEL_TIME)
                .Action(StartSpin)
                .Wait(SPIN_WHEEL_TIME)
                .Action(() => StopSpin(needSector))
                .Wait(WAIT_AFTER_SPIN_TIME)
                .Action(() => onSpinEnd?.Invoke());
        }

        public void StartSpin()
        {
            var startSpinProgress = GetSpinProgressFixed;
            var lowProgress = startSpinProgress + ACCELERATION_ANGLE;
            
            Path.StopPath();
            // Accelerates through the first 120°, then runs at full speed to -360°; from 0° the
            // linear part covers 240° in 0.267 s.
            Path.EasingQuadEaseIn(ACCELERATION_TIME, startSpinProgress, lowProgress, UpdateSpinProgress)
                .EasingLinear(FULL_SPIN_TIME * (FULL_CIRCLE_ANGLE - lowProgress) / FULL_CIRCLE_ANGLE, lowProgress, FULL_CIRCLE_ANGLE, UpdateSpinProgress)
                .Action(SetupMovingSpin);
        }

        /// <summary>
        /// Replaces the acceleration path with an endless 0 to -360° loop that runs until StopSpin.
        /// </summary>
        private void SetupMovingSpin()
        {
            Path.StopPath();
            Path.Loop = true;
            Path.EasingLinear(FULL_SPIN_TIME, 0f, FULL_CIRCLE_ANGLE, UpdateSpinProgress);
        }

        public void StopSpin(int sectorIndex)
        {
            // eulerAngles.z is in 0..360; shifting by full turns gives a value in (-360, 0] that
            // continues the current turn.
            var startSpinProgress = _wheelSpinTransform.localRotation.eulerAngles.z;
            while (startSpinProgress > 0)
            {
                startSpinProgress += FULL_CIRCLE_ANGLE;
            }
        
            // Target angle for the sector, one turn back. With 9 sectors, index 2 gives 40 * 2 +
            // 15 - 360 = -265.
            var spinSectorProgress = 360f / SectorsCount * sectorIndex + SECTOR_SHIFT + FULL_CIRCLE_ANGLE;
            
            // Keeps at least 120° before the target for the deceleration; with 9 sectors, index 8
            // gives -25, which becomes -385.
            if (spinSectorProgress > ACCELERATION_ANGLE)
            {
                spinSectorProgress += FULL_CIRCLE_ANGLE;
            }
        
            // The linear part stops 120° short of the target, and the last 120° eases out over
            // DECELERATION_ADD_TIME.
            var spinSectorRelativeProgress = spinSectorProgress - ACCELERATION_ANGLE;

            // Durations keep full spin speed; from -90°, finishing the turn takes 0.4 * 270 / 360
            // = 0.3 s.
            var finishCircleTime = FULL_SPIN_TIME * (FULL_CIRCLE_ANGLE - startSpinProgress) / FULL_CIRCLE_ANGLE;
            var toSectorTime = FULL_SPIN_TIME * spinSectorRelativeProgress / FULL_CIRCLE_ANGLE;

            Path.StopPath();
            // The second segment restarts from 0, which shows the same pose as -360°.
            Path.EasingLinear(finishCircleTime, startSpinProgress, FULL_CIRCLE_ANGLE, UpdateSpinProgress)
                .EasingLinear(toSectorTime, 0, spinSectorRelativeProgress, UpdateSpinProgress)
                .EasingBackEaseOut(DECELERATION_ADD_TIME, spinSectorRelativeProgress, spinSectorProgress, UpdateSpinProgress)
                .Wait(WAIT_BEFORE_HIGHLIGHT_TIME)
                .Action(() =>
                {
                    // The winning sector is highlighted, the rest are shaded, and the border and
                    // lights flash.
                    for (var index = 0; index < _sectors.Length; index++) {
                        if (index == sectorIndex)
                        {
                            _sectors[index].HighlightSector();
                            continue;
                        }

                        _sectors[index].ShowShadow();
                    }
                    
                    if (_currentWheelSectorBorder)
                    {
                        _currentWheelSectorBorder.ShowHighlight();
                    }
                    
                    foreach (var light in _lights)
                    {
                        light.ShowLightBlink();
                    }
                })
                .Wait(HIGHLIGHT_SECTOR_WAIT_TIME)
                .Action(() =>
                {
                    // Only the shadows are cleared here; the winning sector stays highlighted
                    // until the next ResetBeforeSpin.
                    for (var index = 0; index < _sectors.Length; index++) {
                        if (index == sectorIndex)
                        {
                            continue;
                        }
                        
                        _sectors[index].HideShadow();
                    }
                });
        }
        
        /// <summary>
        /// Current wheel angle, used as the start of the idle sway and of spin acceleration.
        /// </summary>
        private float GetSpinProgressFixed
        {
            get
            {
                var result = _wheelSpinTransform.localRotation.eulerAngles.z;
                
                while (result < WHEEL_ANGLE_THRESHOLD)
                {
                    result -= FULL_CIRCLE_ANGLE;
                }

                return result;
            }
        }
        
        private void UpdateSpinProgress(float spinProgress)
        {
            _wheelSpinTransform.localRotation = Quaternion.Euler(0f, 0f, spinProgress);
        }
    }
}
