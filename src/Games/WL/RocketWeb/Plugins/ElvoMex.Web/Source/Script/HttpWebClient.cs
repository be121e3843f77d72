/*
 * Specializes the protobuf HTTP client for web module requests. Before the base class prepares
 * each outgoing request, it stamps the request with a transaction id and with the session given at
 * construction.
 */
using System;
using org.ElvoMex.Internal.Tools;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using log4net;
using SolreTec.Internal.Proto.StellarPilot;
using SolreTec.Internal.Proto.GalleNo;
using UnityEngine;

namespace SolreTec.WebInternal
{
    public class HttpWebClient : org.ElvoMex.Internal.Http.HttpProtoClient<PWebModuleRequest, PWebModuleResponse>
    {
        private string _session;
        public HttpWebClient(org.ElvoMex.Internal.Http.HttpConfig config, ILog logger, string session, bool cancelAllOnSceneChange = false) : base(config, logger, new SimplePacker<PWebModuleRequest>(), new SimpleUnPacker<PWebModuleResponse>(), cancelAllOnSceneChange)
        {
            _session = session;
        }

        /// <summary>
        /// Caller-set Trx and Session values are kept and only empty ones are filled; Trx gets a
        /// fresh GUID string per request.
        /// </summary>
        protected override PWebModuleRequest Prepare(PWebModuleRequest request)
        {
            if(string.IsNullOrEmpty(request.Trx))
            {
                request.Trx = Guid.NewGuid().ToString();
            }

            if (string.IsNullOrEmpty(request.Session))
            {
                request.Session = _session;
            }
            
            return base.Prepare(request);
        }
    }
}
