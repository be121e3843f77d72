/*
 * Drains a player's energy locally between model updates and publishes the result as the
 * EnergyVisual field. The working value is loaded from EnergyVisual on bind and enable, and it is
 * replaced by the Energy field whenever the indexed EnergyChanged event fires. Each update frame
 * subtracts loss times speed times deltaTime, floors the result at zero and writes it back. The
 * tick interval and the loss amount are read from model settings when the component is enabled and
 * when their change events fire.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Utils;
using SolreTec.Common.Tools.Indexing;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class PiggyEnergyLogic : AIndexedBinder
    {
        private float _currentEnergy;

        private const int MAX_ENERGY = 100;

        private int _energyLoss = 1;
        private float _energyDecreaseSpeed = 1f;

        public PiggyEnergyLogic()
        {
            // EnergyDecrease is registered as a per-frame update that receives deltaTime, and
            // EnableThis is registered to run on enable.
            AddUpdate(new TimeAction[]
            {
                EnergyDecrease,
            });

            AddEnable(new System.Action[]
            {
                EnableThis,
            });
        }

        protected override void BindOnStart()
        {
            AutoBind("OnEnergyTickIntervalChanged", OnEnergyTickIntervalChanged);
            AutoBind("OnEnergyLossChanged", OnEnergyLossChanged);
            
            base.BindOnStart();
        }

        protected override void Bind()
        {
            Model.EventManager.Bind(CommonUtils.Event(Index, "EnergyChanged"), OnEnergyChanged);
            UpdateEnergyVisual();
            
            base.Bind();
        }

        protected override void Unbind()
        {
            Model.EventManager.UnBind(CommonUtils.Event(Index, "EnergyChanged"), OnEnergyChanged);
            
            base.Unbind();
        }

        public void OnEnergyTickIntervalChanged()
        {
            // Converts the interval in milliseconds into ticks per second. The default of 200
            // gives 5, so with a loss of 1, energy falls by 5 each second.
            _energyDecreaseSpeed = 1000f / Model.GetLong("EnergyTickInterval", 200);
        }
        
        public void OnEnergyLossChanged()
        {
            _energyLoss = Model.GetInt("EnergyLoss", 1);
        }

        private void EnergyDecrease(float deltaTime)
        {
            // Non-positive indices are skipped, so no energy is drained or written for them.
            if (Index <= 0)
                return;
            
            // Once energy reaches zero, nothing more is written each frame.
            if (StaticUtils.FEquals(_currentEnergy, 0f))
                return;

            if (_currentEnergy < 0f)
            {
                _currentEnergy = 0f;
                return;
            }
            
            // For example, 50 energy with a loss of 1, speed 5 and deltaTime 0.02 becomes 49.9.
            _currentEnergy = Mathf.Max(0f, _currentEnergy - _energyLoss * _energyDecreaseSpeed * deltaTime);
            
            Model.Set(CommonUtils.Field(Index, "EnergyVisual"), _currentEnergy);
        }

        private void OnEnergyChanged()
        {
            // The model's Energy value overrides the locally drained value, which keeps drift from
            // building up.
            _currentEnergy = Model.GetInt(CommonUtils.Field(Index, "Energy"), 0);
        }
        
        private void EnableThis()
        {
            OnEnergyTickIntervalChanged();
            OnEnergyLossChanged();

            // The settings above are still refreshed for indices of zero or below. Only the reload
            // of the visual value is skipped.
            if (Index <= 0)
                return;

            UpdateEnergyVisual();
        }

        private void UpdateEnergyVisual()
        {
            _currentEnergy = Model.GetInt(CommonUtils.Field(Index, "EnergyVisual"), 0);
        }
    }
}
