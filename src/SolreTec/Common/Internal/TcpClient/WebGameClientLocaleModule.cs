/*
 * A web game client module variant that adds nothing of its own and passes token, event callback,
 * debug URL and session straight to WebGameClientModule.
 */
using System;
using SolreTec.Internal.Proto.GalleNo;
using SolreTec.WebInternal;

namespace SolreTec.Common.Internal.TcpClient
{
    public class WebGameClientLocaleModule : WebGameClientModule
    {
        public WebGameClientLocaleModule(string token, Action<PWebModuleEvent> onReceiveCallback, string urlDebug, string session)
            : base(token, onReceiveCallback, urlDebug, session)
        {
        }
    }
}
