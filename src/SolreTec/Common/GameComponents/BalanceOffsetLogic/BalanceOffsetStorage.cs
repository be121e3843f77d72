/*
 * Keeps temporary adjustments to the displayed balance, keyed by a reason object and a player
 * index, and writes Balance for an index as BalanceReal plus the sum of that index's offsets.
 * Changes add up per key; a silent change leaves the model untouched until a later Refresh or
 * Reset.
 */
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;

namespace SolreTec.Common.GameComponents.BalanceOffsetLogic
{
    public class BalanceOffsetStorage
    {
        private readonly DynamicModel _model;
        private readonly Dictionary<(object Reason, int Index), long> _offsets = new Dictionary<(object Reason, int Index), long>();

        public BalanceOffsetStorage(DynamicModel model)
        {
            _model = model;
        }

        public long GetBalanceOffset(object reason, int index)
        {
            return _offsets.GetValueOrDefault((reason, index));
        }

        public void ChangeBalanceOffset(object reason, long value, int index, bool isSilent)
        {
            // Two calls of +50 and -20 with the same reason and index leave 30; a different reason
            // object keeps its own entry.
            _offsets[(reason, index)] = GetBalanceOffset(reason, index) + value;
            if (!isSilent)
            {
                Refresh(index);
            }
        }

        public void Reset(object reason, int index)
        {
            _offsets.Remove((reason, index));
            Refresh(index);
        }

        public void Refresh(int index)
        {
            // With BalanceReal 1000 and offsets 30 and -100 on index 2, Balance becomes 930; an
            // index with no offsets gets BalanceReal unchanged.
            var offset = _offsets.Where(o => o.Key.Index == index).Sum(o => o.Value);
            _model.Set(CommonUtils.Field(index, "Balance"), _model.GetLong(CommonUtils.Field(index, "BalanceReal")) + offset);
        }
    }
}
