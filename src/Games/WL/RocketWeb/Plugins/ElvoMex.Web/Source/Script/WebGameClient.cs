/*
 * A scene-persistent Unity component that acts as the game's main requester on the web build. The
 * first instance becomes a static singleton, creates a session id and builds an inner client
 * module that carries HTTP requests and websocket events; any later instance destroys itself.
 * Requests are converted from middleware form to web protobufs and back through ClientHandler's
 * converter, pushed events flow from the module to ClientHandler.ResponseHandle, and Update ticks
 * the module every frame. ClientHandler must be set before any request or event arrives, because
 * both paths dereference it.
 */
using System;
using log4net;
using org.ElvoMex;
using org.ElvoMex.Core;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Internal;
using org.ElvoMex.Internal.Tools;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.TcpClient;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Internal.Proto.GalleNo;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Google.Protobuf;
using org.ElvoMex.Tools.Internal;
using Log = org.ElvoMex.Core.Log;

namespace SolreTec.WebInternal
{
    public class WebGameClient : MonoBehaviourPathEx, IGameClientMainRequester
    {
        private ILog _log = LogManager.GetLogger("Internal");
        
        private IWebGameClient _client;
        private string _session;
        
        private static WebGameClient _instance;
        
        /// <summary>
        /// Static count of instances that became the singleton; it is copied into _counterThisDebug
        /// so matching create and destroy log lines carry the same number.
        /// </summary>
        private static int _counterDebug;
        private int _counterThisDebug;

        /// <summary>
        /// Read from the token service on each access, but the client module captures its key
        /// string only when CreateWebGameClient runs.
        /// </summary>
        public ByteString Token => GlobalModelFields.Services.TokenService.Token;

        public global::ZalmeNo.Internal.Proto.Stellar.PClient ClientId { get; private set; }
        public ulong DeviceId { get; private set; }

        public bool Connected => true;
        
        public bool IsFirstRequestAfterConnect { get; set; }
        public IGameClientHandler ClientHandler { get; set; }
        
        public void Reconnect() { }
        
        public void UpdatePings(bool loadBestData = false, bool force = false) { }

        private void Awake()
        {
            if(_instance == null)
            {
                _counterDebug++;
                _counterThisDebug = _counterDebug;
                Log.Info($"Initialize WebGameClient {_counterThisDebug}");
                
                _instance = this;
                _session = Guid.NewGuid().ToString();

                SceneManager.activeSceneChanged += OnChangeScene;

                DontDestroyOnLoad(this);

                CreateWebGameClient();
            }
            else
            {
                // The duplicate is removed here, and its OnDestroy finds that _instance is not
                // itself, so the live client and the scene hook are left alone.
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _log.Debug($"Destroy WebGameClient {_counterThisDebug}");
                
                _client.Dispose();
                _instance = null;

                SceneManager.activeSceneChanged -= OnChangeScene;
            }
        }

        /// <summary>
        /// The previous module is disposed first so its HTTP and websocket clients do not keep
        /// running beside the new one. LocalServerEnable picks the local module over the networked
        /// one.
        /// </summary>
        private void CreateWebGameClient()
        {
            _client?.Dispose();

            _client = GlobalModelFields.LocalServerEnable
                ? new WebGameClientLocaleModule(KeyGenUtils.ToKeyString(Token), OnReceiveCallback, GlobalModelFields.Test.DebugBaseUrl, _session)
                : new WebGameClientModule(KeyGenUtils.ToKeyString(Token), OnReceiveCallback, GlobalModelFields.Test.DebugBaseUrl, _session);
        }

        /// <summary>
        /// Only the game-level websocket is dropped on a scene change; the HTTP client and the
        /// event stream survive.
        /// </summary>
        private void OnChangeScene(Scene sOld, Scene sNew)
        {
            _client?.DisposeGameModules();
        }

        protected override void Update()
        {
            base.Update();
            _client?.Update(Time.deltaTime);
        }

        public void ResetConnect()
        {
            _client.ResetConnect();
        }

        public void FullReset()
        {
            CreateWebGameClient();
        }

        /// <summary>
        /// Results are moved to the main thread before conversion. A non-Ok status is thrown inside
        /// Select, so subscribers receive it as OnError carrying the status and description, not as
        /// a value.
        /// </summary>
        public IObservable<MwResponse> Request(MwRequest request, ByteString trx = null)
        {
            PWebModuleRequest serverRequest = ClientHandler.Converter.MwWebConverter.ToRequest(request);

            serverRequest.IsMultiPlace = !GlobalModelFields.Web.SinglePlayerMode;
                
            return _client.Request(serverRequest)
                .ObserveOnMainThread()
                .Select(res => ClientHandler.Converter.MwWebConverter.ToResponse(res, serverRequest))
                .Select(res =>
                {
                    if (res.Status != MwResponseGameStatus.Ok)
                    {
                        throw new GameTcpException<MwResponseGameStatus>(res.Status, res.StatusDescription);
                    }

                    return res;
                });
        }

        private void OnReceiveCallback(PWebModuleEvent moduleEvent)
        {
            ClientHandler.ResponseHandle(ClientHandler.Converter.MwWebConverter.EventToResponse(moduleEvent));
        }
    }
}
