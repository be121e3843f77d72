/*
 * Drives one web game session over three channels. An HTTP client carries requests and responses,
 * a websocket listens for events on a path built from the billing name and token, and a second
 * websocket connects to a generator address the server may return in a response. Settings are read
 * from GlobalModel on every use, with the same defaults GalleNoTools falls back to. Events from
 * either websocket go to the callback given at construction. Update must be called each frame so
 * both websockets can tick, and Dispose releases both of them together with the HTTP client.
 */
using System;
using log4net;
using org.ElvoMex.Core;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Internal;
using org.ElvoMex.Internal.Http;
using org.ElvoMex.Internal.Tools;
using org.ElvoMex.Internal.Transports;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Internal.Proto.StellarPilot;
using SolreTec.Internal.Proto.GalleNo;
using UniRx;
using UnityEngine;

namespace SolreTec.WebInternal
{
    public class WebGameClientModule : IWebGameClient
    {
        public string Token;
        
        private HttpWebClient _httpClient;
        private WebTcpClient _generatorClient;
        private WebTcpClient _eventClient;
        private string _urlDebug;
        private string _session;
        
        private Action<PWebModuleEvent> _onReceiveCallback;
            
        protected string Currency => GlobalModel.GetString("Currency", "FUN");
        protected int Dkf => GlobalModel.GetInt("Dkf", 1);
        protected string GameSlug => GlobalModelFields.Web.GameSlug;
        protected string GameModule => GlobalModelFields.Web.GameModule;
        
        protected string BillingName => GlobalModel.GetString("BillingName", "demobill");
        protected string ApiPath => GlobalModel.GetString("ApiPath", "v1/api");
        protected string WsPrefix => GlobalModel.GetString("WsPrefix", "");

        protected bool IsTcpEnable => GlobalModel.GetBool("IsTcpEnable", true);
        protected bool IsDebugMode => GlobalModel.GetBool("IsDebugMode", true);

        protected ILog Logger = LogManager.GetLogger("Internal");

        /// <summary>
        /// A missing session gets a fresh GUID. The HTTP client is built before the event socket;
        /// with default settings and token "abc", the socket path is WsPrefix "" plus
        /// "/v1/events/demobill/abc".
        /// </summary>
        public WebGameClientModule(string token, Action<PWebModuleEvent> onReceiveCallback, string urlDebug = null, string session = null)
        {
            if(string.IsNullOrEmpty(session))
            {
                session = Guid.NewGuid().ToString();
            }
            
            _session = session;
            Token = token;
            
            _onReceiveCallback = onReceiveCallback;
            
            _urlDebug = urlDebug;

            Logger.Info("<color=blue>Url debug: " + _urlDebug + "</color>");
            
            InitHttpClient();
            CheckAndInitClient(ref _eventClient, $"/v1/events/{BillingName}/{Token}");
        }

        /// <summary>
        /// When TCP is enabled, every response carrying GeneratorInfo re-checks the generator
        /// socket. An empty GeneratorWsUrl closes it, a new path or a dropped connection
        /// re-initializes it, and a connected socket on the same path is left as is.
        /// </summary>
        public virtual IObservable<PWebModuleResponse> Request(PWebModuleRequest gameRequest)
        {
            return _httpClient.Request(PrepareRequest(gameRequest))
                .Select(res =>
                {
                    if (IsTcpEnable 
                        && res.GeneratorInfo != null)
                    {
                        CheckAndInitClient(ref _generatorClient, res.GeneratorInfo.GeneratorWsUrl);
                    }
                
                    return res;
                });
        }

        /// <summary>
        /// An empty path disposes the client and nulls it instead of connecting; any other path is
        /// prefixed with WsPrefix.
        /// </summary>
        private void CheckAndInitClient(ref WebTcpClient client, string wsUrl)
        {
            if (string.IsNullOrEmpty(wsUrl))
            {
                TryDisposeTcpClient(ref client);
                return;
            }

            TryInitTcpClient(ref client, WsPrefix + wsUrl);
        }
        
        public virtual void Update(float deltaTime)
        {
            _generatorClient?.Update(deltaTime);
            _eventClient?.Update(deltaTime);
        }

        public virtual void Dispose()
        {
            DisposeGameModules();
            TryDisposeTcpClient(ref _eventClient);
            _httpClient?.Dispose();
        }

        public void DisposeGameModules()
        {
            TryDisposeTcpClient(ref _generatorClient);
        }

        /// <summary>
        /// Rebuilds the HTTP client and drops the generator socket, but keeps the event socket
        /// connected.
        /// </summary>
        public void ResetConnect()
        {
            DisposeGameModules();
            InitHttpClient();
        }

        protected virtual TcpConfig GetTcpConfig(string wsPath)
        {
            return new TcpConfig()
            {
                WebSocketPath = wsPath,
                WebSocketDebugUrl = _urlDebug,
                PingTimeLoopMs = 2000,
                DebugMode = IsDebugMode,
                
                InsertLengthToPacket = 0,
                SendTimeoutMs = 0
            };
        }
        
        /// <summary>
        /// A debug URL, when set, replaces the page URL. With default settings the result is the
        /// base URL, then "/v1/api/demobill/", then GameModule and a trailing slash. The client is
        /// created with scene-change cancellation switched on.
        /// </summary>
        private void InitHttpClient()
        {
            var appUrl = Application.absoluteURL;
            appUrl = !string.IsNullOrEmpty(_urlDebug) ? _urlDebug : appUrl;

            var config = new HttpConfig()
            {
                Url = WebHelper.GetBaseUrl(appUrl) + "/" + ApiPath + "/" + BillingName + "/" + GameModule+"/",
                Debug = IsDebugMode
            };
                                                    
            _httpClient?.Dispose();
            _httpClient = new HttpWebClient(config, LogManager.GetLogger("HTTP"), _session, true);
        }

        /// <summary>
        /// An existing client object is reused and re-initialized with the new config rather than
        /// replaced, so its OnReceiveResponse hook stays in place. Unless force is set, only a
        /// connected client already on the same path is skipped.
        /// </summary>
        private void TryInitTcpClient(ref WebTcpClient client, string path, bool force = false)
        {
            var samePath = client?.Config?.WebSocketPath == path;
            
            if (!force && client != null && client.IsConnected() && samePath)
            {
                return;
            }

            Logger.Info("Init ws client on " + path);
            client ??= new WebTcpClient
            {
                OnReceiveResponse = OnReceiveResponse
            };
            
            client.Init(GetTcpConfig(path), Logger);

        }

        private void OnReceiveResponse(PWebModuleEvent response)
        {
            _onReceiveCallback?.Invoke(response);
        }

        private void TryDisposeTcpClient(ref WebTcpClient client)
        {
            if (client == null)
            {
                return;
            }

            Logger.Info("Dispose ws client");
            client.Dispose();
            client = null;

        }

        /// <summary>
        /// Token, currency and game are filled only when empty, while Dkf is always overwritten
        /// from GlobalModel (1 by default).
        /// </summary>
        private PWebModuleRequest PrepareRequest(PWebModuleRequest request)
        {
            if(string.IsNullOrEmpty(request.Token))
            {
                request.Token = Token;
            }
            if(string.IsNullOrEmpty(request.Currency))
            {
                request.Currency = Currency;
            }
            if(string.IsNullOrEmpty(request.Game))
            {
                request.Game = GameSlug;
            }
            request.Dkf = (uint)Dkf;
            return request;
        }
    }
}
