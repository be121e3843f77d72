/*
 * Gives static access to the current referrer id and the list of all known ids, both backed by
 * GlobalModel. SetReferrerId spreads one value to the model, its string form, GlobalModelFields
 * and saved data, and it remembers new ids. HandleReferrerError falls back to another stored id
 * when the server rejects the current one.
 */
using System.Collections.Generic;
using System.Linq;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.RocketGameMobile
{
    public static class ReferrerUtils
    {
        public static long ReferrerId
        {
            get => GlobalModel.GetLong(nameof(ReferrerId), 0L);
            set => SetReferrerId(value);
        }

        public static List<long> ReferrerIds
        {
            get => GlobalModel.GetList<long>("ReferrerAllIds", new List<long>());
            set
            {
                GlobalModel.Set("ReferrerAllIds", value);
                DataSaver.Save(ReferrerIds, "ReferrerAllIds", false);
            }
        }

        public static void SetReferrerId(long value)
        {
            Model.Set(nameof(ReferrerId), value);
            // Zero becomes an empty string in both text fields and is never added to ReferrerIds.
            Model.Set($"{nameof(ReferrerId)}Str", value == 0 ? "" : value.ToString());
            GlobalModel.Set($"{nameof(ReferrerId)}Str", value == 0 ? "" : value.ToString());
            GlobalModelFields.ReferrerId = value;
            DataSaver.Save(value, $"{nameof(ReferrerId)}Last", false);

            List<long> ids = ReferrerIds;
            if (!ids.Contains(value) && value != 0)
            {
                ids.Add(value);
                ReferrerIds = ids;
            }
        }

        public static bool HandleReferrerError(GameTcpException<MwResponseGameStatus> requestError, bool hard = false)
        {
            // The error is matched by substring of its message; hard forces the fallback
            // regardless of the message.
            if (requestError.Message.Contains("record not found")
                || requestError.Message.Contains("The input value must not exceed 12 digits")
                || hard)
            {
                ReferrerIds.Remove(ReferrerId);
                // The replacement is the first stored id, or 0 when none remain. An OnGameEvent of
                // type ReferrerChanged then announces it, and returning true tells the caller the
                // error was handled.
                long first = ReferrerIds.FirstOrDefault();
                ReferrerIds = ReferrerIds;
                SetReferrerId(first);
                Model.EventManager.Invoke("OnGameEvent", new MwGameEvent
                {
                    Type = Common.GameComponents.GameEvent.EGameEventType.ReferrerChanged,
                    Amount = ReferrerId
                });
                return true;
            }

            return false;
        }
    }
}
