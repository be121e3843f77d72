/*
 * Lobby state that checks the current referrer with a lobby request. With referrer id 0 it goes
 * straight to ScanQrRequiring. Otherwise it shows the wait window, sends a request at once and
 * retries on a 2-second loop until a response moves to Ready. A referrer error shows ErrorMessage,
 * which then returns to the first state.
 */
using System;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class SCheckBalanceLobbyM : BaseStateLobbyM
    {
        private IDisposable _request;

        public override string StateName => "CheckBalance";

        public SCheckBalanceLobbyM()
        {
            AddEnter(Enter);
            AddExit(Exit);
            AddLoop(RequestBalance, 2);
        }

        private void Enter()
        {
            if (ReferrerUtils.ReferrerId == 0)
            {
                Parent.Change("ScanQrRequiring");
                return;
            }
            Model.Set("WaitWindow", true);
            RequestBalance();
        }

        private void RequestBalance()
        {
            // _request blocks overlapping requests; the loop can send again only after OnError has
            // cleared it.
            if (_request != null)
            {
                return;
            }
            _request = LobbyClient.Request(new MwRequest
            {
                Module = PModule.PGamesUnknownOrAll,
                PlayersCount = new PPlayersCount { PlayerCount = 1 },
                Referrer = ReferrerUtils.ReferrerId
            }).Subscribe(_ => Parent.Change("Ready"), OnError);
        }

        private void OnError(Exception error)
        {
            _request = null;
            // Errors that are not referrer errors only clear _request, so the next loop tick
            // retries.
            if (error is GameTcpException<MwResponseGameStatus> ex && ReferrerUtils.HandleReferrerError(ex))
            {
                Model.Set("ErrorTitle", Text.Get("app.rocket_mobile.lobby.error_referrer.title"));
                Model.Set("ErrorText", Text.Get("app.rocket_mobile.lobby.error_referrer.text"));
                Model.Set("ErrorNextState", GetFirstState());
                Parent.Change("ErrorMessage");
            }
        }

        private void Exit()
        {
            // Disposing drops any request still in flight, so its reply can no longer change the
            // state after the state has been left.
            _request?.Dispose();
            _request = null;
            Model.Set("WaitWindow", false);
        }
    }
}
