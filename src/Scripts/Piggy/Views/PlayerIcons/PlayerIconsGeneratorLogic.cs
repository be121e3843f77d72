/*
 * Makes up icon data locally during play. On each update, once _nextIconTime has passed, it builds
 * a random MwIconPlaceData, sometimes with a reward, and raises "OnNewIconData" on the model's
 * event manager. It then schedules the next icon after a random delay between _minNextIconTime and
 * _maxNextIconTime. SetPlayState starts the generator after _pauseOnStart seconds, and SetWinState
 * stops it.
 */
using System;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Piggy.Base;
using SolreTec.Piggy.Utils;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerIcons
{
    public class PlayerIconsGeneratorLogic : APiggyStateBehaviour
    {
        [SerializeField] private float _minNextIconTime = .1f;
        [SerializeField] private float _maxNextIconTime = .4f;
        [SerializeField] private float _pauseOnStart = 3f;

        private bool _isActive;
        
        [Space]
        [SerializeField, Range(0f, 1f)] private float _rewardProbability = .5f;
        [SerializeField] private int _rewardMin = 10;
        [SerializeField] private int _rewardMax = 1000;
        [SerializeField] private int _rewardStep = 10;
        
        /// <summary>
        /// This gate uses wall-clock UTC, so Time.timeScale does not affect it.
        /// </summary>
        private DateTime _nextIconTime = DateTime.UtcNow;
        
        public PlayerIconsGeneratorLogic()
        {
            AddUpdate(UpdateThis);
        }
        
        protected override void SetPlayState()
        {
            _isActive = true;
            _nextIconTime = DateTime.UtcNow.Add(TimeSpan.FromSeconds(_pauseOnStart));
        }
        
        protected override void SetWinState()
        {
            _isActive = false;
        }

        private void UpdateThis()
        {
            if (!_isActive)
            {
                return;
            }

            // A positive number of seconds left means the next icon is not due yet.
            if (_nextIconTime.Subtract(DateTime.UtcNow).TotalSeconds > 0)
            {
                return;
            }
            
            SpawnLocalIcon();
        }

        private void SpawnLocalIcon()
        {
            // The integer Random.Range excludes its upper bound, so Place is 0 to 8 and the client
            // type is 1 to 3.
            var data = new MwIconPlaceData
            {
                Place = UnityEngine.Random.Range(0, 9),
                ClientType = (Internal.Proto.GalleNo.PClientType)UnityEngine.Random.Range(1, 4),
            };

            if (RandomUtils.RandomBool(_rewardProbability))
            {
                
                // Adding 1 lets _rewardMax itself be picked. The value is then rounded down to a
                // multiple of _rewardStep, so 537 with a step of 10 becomes 530.
                var value = UnityEngine.Random.Range(_rewardMin, _rewardMax + 1);
                value = (value / _rewardStep)  * _rewardStep;
                
                data.Win = value;
                // If the model has no "ValueFormat", Format stays null and PlayerIconView.SetData
                // falls back to showing the value as hundredths.
                data.Currency = Model.GetString("Currency", null);
                data.Format = Model.GetString("ValueFormat", null);
            }

            Model.EventManager.Invoke("OnNewIconData", data);
            
            // The float Random.Range includes both ends, so the delay may equal either bound.
            _nextIconTime = DateTime.UtcNow.Add( TimeSpan.FromSeconds(UnityEngine.Random.Range(_minNextIconTime, _maxNextIconTime)));
        }
    }
}
