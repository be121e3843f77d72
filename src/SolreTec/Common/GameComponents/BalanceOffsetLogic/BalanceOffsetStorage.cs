using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Path;

namespace SolreTec.Common.GameComponents.BalanceOffsetLogic
{
    public class BalanceOffsetStorage
    {
        private readonly DynamicModel _model;
        private readonly Dictionary<(int Kind, int Place), long> _offsets = new Dictionary<(int Kind, int Place), long>();
        private readonly List<CPath> _paths = new List<CPath>();

        public BalanceOffsetStorage(DynamicModel model, int placesCount)
        {
            _model = model;
            for (var place = 1; place <= placesCount; place++)
            {
                var index = place;
                model.Set(CommonUtils.FieldBalance(index, nameof(BalanceOffsetStorage)), this);
                model.EventManager.Bind<long>(Constants.OnChanged(CommonUtils.Field(index, "Balance")), _ => Refresh(index));
                model.EventManager.Bind<int, long, int, float, float>(CommonUtils.Event(index, "AnimateBalanceOffsetChangeWithDelay"), AnimateBalanceOffsetChangeWithDelay);
                model.EventManager.Bind<int, int, bool, float>(CommonUtils.Event(index, "AnimateBalanceOffsetReset"), AnimateBalanceOffsetReset);
            }
        }

        public long GetBalanceOffset(IConvertible kind, int place)
        {
            return _offsets.GetValueOrDefault((Convert.ToInt32(kind), place));
        }

        public void ChangeBalanceOffset(IConvertible kind, long value, int place, bool silent)
        {
            var key = (Convert.ToInt32(kind), place);
            _offsets[key] = _offsets.GetValueOrDefault(key) + value;
            if (!silent)
            {
                Refresh(place);
            }
        }

        public void Reset(IConvertible kind, int place)
        {
            ChangeBalanceOffset(kind, -GetBalanceOffset(kind, place), place, false);
        }

        public void DoUpdate(float deltaTime)
        {
            foreach (var path in _paths.ToArray())
            {
                path.DoUpdate(deltaTime);
            }
            _paths.RemoveAll(path => !path.IsPlaying);
        }

        private void AnimateBalanceOffsetChangeWithDelay(int kind, long value, int place, float delay, float animTime)
        {
            AnimateChange(kind, value, place, delay, animTime);
        }

        private void AnimateBalanceOffsetReset(int kind, int place, bool animated, float animTime)
        {
            if (animated)
            {
                AnimateChange(kind, -GetBalanceOffset(kind, place), place, 0f, animTime);
                return;
            }

            Reset(kind, place);
        }

        private void AnimateChange(int kind, long value, int place, float delay, float animTime)
        {
            var applied = 0L;
            var path = CPath.Create();
            _paths.Add(path);
            EasingPath.EasingLinear(path.Wait(delay), animTime, 0f, 1f, progress =>
            {
                var target = (long)Math.Round(value * (double)progress);
                ChangeBalanceOffset(kind, target - applied, place, false);
                applied = target;
            });
        }

        private void Refresh(int place)
        {
            var offset = _offsets.Where(o => o.Key.Place == place).Sum(o => o.Value);
            _model.Set(CommonUtils.Field(place, "BalanceVisual"), _model.GetLong(CommonUtils.Field(place, "Balance")) + offset);
        }
    }
}
