/*
 * Copies server game info and piggy settings into the dynamic model under fixed keys. ApplyInfo
 * also raises the format refresh event.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.Piggy.Utils
{
    public static class PiggyUtils
    {
        public static void ApplyInfo(DynamicModel model, MwGameInfo info)
        {
            Log.Debug($"<color=yellow>Info</color> {info}");

            model.Set("BetDefault", info.DefaultBet);
            // When the server sends no bets or a null array, the model gets a single bet of 1000.
            model.Set("BetArray", info.AvailableBets?.Length > 0 ? info.AvailableBets : new[] { 1000 });
            model.Set("ValueFormat", info.ValueFormat);
            
            // при обновлении формата, перепишем значения в моделях (таких, как пилы с призом в правиле игры)
            Settings.Invoke("OnFormatRefresh");
        }
        
        public static void ApplySettings(DynamicModel model, MwGamePiggySettings settings)
        {
            // Null settings leave all four energy and star keys unchanged.
            if(settings == null)
                return;

            // The tick interval is stored as received, in milliseconds.
            model.Set("EnergyTickInterval", settings.TickIntervalMs);
            model.Set("EnergyLoss", settings.EnergyPercentLossPerTick);
            model.Set("EnergyGain", settings.EnergyGainPerHit);
            model.Set("StarsForSpin", settings.MinStarsForBonusGame);
        }
    }
}
