/*
 * Web game client: sends module requests as observables, is advanced by frame time, and can drop
 * game modules or reset its connection.
 */
using System;
using SolreTec.Internal.Proto.GalleNo;

namespace SolreTec.WebInternal
{
    public interface IWebGameClient : IDisposable
    {
        IObservable<PWebModuleResponse> Request(PWebModuleRequest gameRequest);
        void Update(float deltaTime);
        void DisposeGameModules();
        void ResetConnect();
    }
}
