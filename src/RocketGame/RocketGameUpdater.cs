/*
 * Specialises the shared polling loop of GameUpdater for the rocket game: each poll asks the
 * client stored in the model under "RocketGameClient" for the State action, and each answer is
 * passed to the main requester's client handler.
 */
using System;
using org.ElvoMex.Core.Model;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGame.InternalRocket;
using ZalmeNo.Internal.Proto.Stellar;

namespace RocketGame
{
    public class RocketGameUpdater : GameUpdater
    {
        public RocketGameUpdater(DynamicModel model, IGameClientMainRequester gameClient, bool needGoToDisconnect = true)
            : base(model, gameClient, needGoToDisconnect)
        {
        }

        protected override IObservable<MwResponse> Request()
        {
            return Model.Get<RocketGameClient>("RocketGameClient").Request(PRocketAction.State);
        }

        protected override void ApplyResponse(MwResponse res)
        {
            // When the requester is GameTcpClient, this is the same ResponseHandle path its
            // OnReceive uses for replies that arrive on their own, so polled and received state
            // are handled alike.
            GameClient.ClientHandler.ResponseHandle(res);
        }
    }
}
