/*
 * Lobby start-up state that restores saved referrer data, then leaves immediately for login or the
 * first state.
 */
using System.Collections.Generic;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class SInitLobbyM : BaseStateLobbyM
    {
        public override string StateName => "Init";

        public SInitLobbyM()
        {
            AddEnter(Enter);
        }

        private void Enter()
        {
            // A missing saved list becomes an empty list, so ReferrerIds is not null after this
            // line.
            ReferrerUtils.ReferrerIds = DataSaver.Load<List<long>>("ReferrerAllIds", false) ?? new List<long>();
            // An id already set in memory wins; only an id of 0 is replaced with the saved last
            // id.
            ReferrerUtils.ReferrerId = ReferrerUtils.ReferrerId != 0 ? ReferrerUtils.ReferrerId : DataSaver.Load<long>("ReferrerIdLast", false);
            var skipAuth = DataSaver.Load<bool>("LoginDone", false) || GlobalModelFields.DisableLoginSystem;
            Parent.Change(skipAuth ? GetFirstState() : "WindowAuth", false);
        }
    }
}
