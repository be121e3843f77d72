/*
 * Contract for sending a game-specific request together with its middleware request and getting
 * middleware responses back.
 */
using System;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.Common.Internal.Logic
{
    public interface IGameClientRequester<T>
    {
        IObservable<MwResponse> Request(T gameRequest, MwRequest request);
    }
}
