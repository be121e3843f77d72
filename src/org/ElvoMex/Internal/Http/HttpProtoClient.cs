/*
 * Posts protobuf requests to one configured URL over HTTP and exposes each reply as an observable.
 * Request applies the overridable Prepare step, captures the current cancellation token and defers
 * the POST until subscription. When built with cancelAllOnSceneChange, each scene change cancels
 * the requests made before it by swapping in a new token source. Dispose detaches from the scene
 * event and cancels whatever is left.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using log4net;
using org.ElvoMex.Internal.Tools;
using UnityEngine.SceneManagement;

namespace org.ElvoMex.Internal.Http
{
    public class HttpConfig
    {
        public string Url { get; set; }
        public bool Debug { get; set; }
    }

    public class HttpProtoClient<TReq, TRes> : IDisposable
        where TReq : IMessage<TReq>
        where TRes : IMessage<TRes>, new()
    {
        private readonly HttpConfig _config;
        private readonly ILog _logger;
        private readonly SimplePacker<TReq> _packer;
        private readonly SimpleUnPacker<TRes> _unPacker;
        private readonly bool _cancelAllOnSceneChange;
        private readonly HttpClient _http = new HttpClient();
        private CancellationTokenSource _cancel = new CancellationTokenSource();

        public HttpProtoClient(HttpConfig config, ILog logger, SimplePacker<TReq> packer, SimpleUnPacker<TRes> unPacker, bool cancelAllOnSceneChange)
        {
            _config = config;
            _logger = logger;
            _packer = packer;
            _unPacker = unPacker;
            _cancelAllOnSceneChange = cancelAllOnSceneChange;

            if (_cancelAllOnSceneChange)
            {
                SceneManager.activeSceneChanged += OnSceneChanged;
            }
        }

        public IObservable<TRes> Request(TReq request)
        {
            var prepared = Prepare(request);
            var token = _cancel.Token;
            // FromAsync starts a new POST on each subscription, so subscribing twice sends twice,
            // while Prepare has already run once above.
            return Observable.FromAsync(() => Post(prepared, token));
        }

        protected virtual TReq Prepare(TReq request)
        {
            return request;
        }

        private async Task<TRes> Post(TReq request, CancellationToken token)
        {
            if (_config.Debug)
            {
                _logger.Debug($"POST {_config.Url} {request}");
            }

            var content = new ByteArrayContent(_packer.Pack(request));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-protobuf");
            using var answer = await _http.PostAsync(_config.Url, content, token);
            // A non-2xx status throws here and reaches subscribers as OnError.
            answer.EnsureSuccessStatusCode();
            var response = _unPacker.UnPack(await answer.Content.ReadAsByteArrayAsync(token));

            if (_config.Debug)
            {
                _logger.Debug($"RESPONSE {_config.Url} {response}");
            }

            return response;
        }

        private void OnSceneChanged(Scene oldScene, Scene newScene)
        {
            // Swapping before cancelling means any Request made from a cancellation callback
            // already gets the fresh token.
            var old = _cancel;
            _cancel = new CancellationTokenSource();
            old.Cancel();
        }

        public void Dispose()
        {
            if (_cancelAllOnSceneChange)
            {
                // The static scene event would otherwise keep a reference to this client after
                // disposal.
                SceneManager.activeSceneChanged -= OnSceneChanged;
            }

            _cancel.Cancel();
            _http.Dispose();
        }
    }
}
