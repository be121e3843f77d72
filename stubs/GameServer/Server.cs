// Stands in for the game server, its billing wallet and its event subscriptions (web protocol over HTTP and
// WebSocket, TCP protocol of length-prefixed Stellar envelopes), on loopback only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using SolreTec.Internal.Proto.GalleNo;
using ZalmeNo.Internal.Proto.Stellar;

namespace GameServer
{
    public class Account
    {
        public string Token { get; init; }
        public long Referrer { get; init; }
        public long Balance { get; set; }
    }

    internal interface IGameRules
    {
        void Handle(Account account, PWebModuleRequest request, PWebModuleResponse response);
        void Handle(Account account, PRequest request, PResponse response);

        void Push(Account account, PRequest subscription, PResponse push)
        {
        }
    }

    public sealed class Server : IDisposable
    {
        private const int OkCode = 200;
        private const int UnauthorizedCode = 401;

        private readonly ConcurrentDictionary<(string, long), Account> _accounts = new ConcurrentDictionary<(string, long), Account>();
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<object, Action<Account, long>>> _subscribers = new ConcurrentDictionary<string, ConcurrentDictionary<object, Action<Account, long>>>();
        private readonly Dictionary<string, IGameRules> _webRules = new Dictionary<string, IGameRules>();
        private readonly Dictionary<PModule, IGameRules> _tcpRules = new Dictionary<PModule, IGameRules>();
        private readonly ConcurrentDictionary<object, (string Token, Action<PResponse> Tcp, Action<PWebModuleEvent> Web)> _gameSubscribers = new ConcurrentDictionary<object, (string, Action<PResponse>, Action<PWebModuleEvent>)>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly HttpListener _http = new HttpListener();
        private readonly TcpListener _tcp;
        private readonly PlinkoRules _plinko = new PlinkoRules();
        private readonly PiggyRules _piggy = new PiggyRules();
        private readonly SignIn _signIn = new SignIn();

        public RocketRules Rocket { get; }
        public int Port { get; }
        public int TcpPort => ((IPEndPoint)_tcp.LocalEndpoint).Port;
        public string Host => IPAddress.Loopback.ToString();
        public string BaseUrl => $"http://{Host}:{Port}";
        public LobbyRules Lobby { get; }

        public Server(int port = 0, int tcpPort = 0)
        {
            Port = port != 0 ? port : FreePort();
            _http.Prefixes.Add(BaseUrl + "/");
            _tcp = new TcpListener(IPAddress.Loopback, tcpPort != 0 ? tcpPort : Port + 1);
            AddRules("plinko", PModule.Plinko, _plinko);
            Lobby = new LobbyRules(this);
            AddRules("lobby", PModule.PGamesUnknownOrAll, Lobby);
            Rocket = new RocketRules(PushGame);
            AddRules("rocket", PModule.Rocket, Rocket);
            AddRules("pilot", PModule.PGamesPilot, Rocket);
            AddRules("piggy", PModule.PGamesPiggy, _piggy);
        }

        private void PushGame(Func<string, PResponse> tcp, Func<string, PWebModuleEvent> web)
        {
            foreach (var (token, pushTcp, pushWeb) in _gameSubscribers.Values)
            {
                pushTcp?.Invoke(tcp(token));
                pushWeb?.Invoke(web(token));
            }
        }

        internal void AddRules(string webModule, PModule module, IGameRules rules)
        {
            _webRules[webModule] = rules;
            _tcpRules[module] = rules;
        }

        public void Start()
        {
            _http.Start();
            _tcp.Start();
            _ = AcceptHttp();
            _ = AcceptTcp();
        }

        public long Balance(string token, long referrer = 0)
        {
            return GetAccount(token, referrer).Balance;
        }

        public void Deposit(string token, long amount, long referrer = 0)
        {
            var account = GetAccount(token, referrer);
            lock (account)
            {
                account.Balance += amount;
            }

            if (_subscribers.TryGetValue(token, out var subscribers))
            {
                foreach (var push in subscribers.Values)
                {
                    push(account, amount);
                }
            }
        }

        public void QueuePlinkoRolls(params double[] rolls)
        {
            _plinko.QueueRolls(rolls);
        }

        public void QueuePiggyRolls(params double[] rolls)
        {
            _piggy.QueueRolls(rolls);
        }

        public int SubscriberCount(string token)
        {
            return _subscribers.TryGetValue(token, out var subscribers) ? subscribers.Count : 0;
        }

        internal IEnumerable<Account> Wallets(string token)
        {
            return _accounts.Values.Where(a => a.Token == token);
        }

        private Account GetAccount(string token, long referrer = 0)
        {
            return _accounts.GetOrAdd((token, referrer), k => new Account { Token = k.Item1, Referrer = k.Item2 });
        }

        private void Subscribe(string token, object subscriber, Action<Account, long> push)
        {
            _subscribers.GetOrAdd(token, _ => new ConcurrentDictionary<object, Action<Account, long>>())[subscriber] = push;
        }

        private void Unsubscribe(object subscriber)
        {
            foreach (var subscribers in _subscribers.Values)
            {
                subscribers.TryRemove(subscriber, out _);
            }

            _gameSubscribers.TryRemove(subscriber, out _);
        }

        private static int FreePort()
        {
            while (true)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var next = new TcpListener(IPAddress.Loopback, port + 1);
                try
                {
                    next.Start();
                    next.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    listener.Stop();
                }
            }
        }

        private async Task AcceptHttp()
        {
            while (!_stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await _http.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => context.Request.IsWebSocketRequest ? HandleEvents(context) : HandleWeb(context));
            }
        }

        private async Task HandleWeb(HttpListenerContext context)
        {
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            if (segments[0] == "auth")
            {
                await _signIn.Handle(context, segments[^1]);
                return;
            }
            var module = segments[^1];
            using var body = new MemoryStream();
            await context.Request.InputStream.CopyToAsync(body);
            var request = PWebModuleRequest.Parser.ParseFrom(body.ToArray());
            var response = new PWebModuleResponse { Trx = request.Trx, Code = OkCode };

            if (string.IsNullOrEmpty(request.Token))
            {
                response.Code = UnauthorizedCode;
                response.Error = "token required";
            }
            else
            {
                var account = GetAccount(request.Token);
                response.Balance = new PWebBalance { Credits = account.Balance, Currency = request.Currency, Place = request.Place };
                if (_webRules.TryGetValue(module, out var rules))
                {
                    rules.Handle(account, request, response);
                }
            }

            var data = response.ToByteArray();
            context.Response.ContentType = "application/x-protobuf";
            context.Response.ContentLength64 = data.Length;
            await context.Response.OutputStream.WriteAsync(data);
            context.Response.Close();
        }

        private async Task HandleEvents(HttpListenerContext context)
        {
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            var billing = segments[^2];
            var token = segments[^1];
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            var sendLock = new SemaphoreSlim(1, 1);

            if (segments.Length > 2 && segments[^3] == "generator")
            {
                _gameSubscribers[socket] = (token, null, e => _ = Push(socket, sendLock, e.ToByteArray()));
            }
            else
            {
                Subscribe(token, socket, (account, amount) => _ = Push(socket, sendLock, new PWebModuleEvent
                {
                    Module = "billing",
                    Billing = billing,
                    Token = token,
                    BillingEvent = new PBillingWebEvent { Amount = amount }
                }.ToByteArray()));
            }

            var buffer = new byte[4096];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, _stop.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Unsubscribe(socket);
                socket.Dispose();
            }
        }

        private static async Task Push(WebSocket socket, SemaphoreSlim sendLock, byte[] data)
        {
            await sendLock.WaitAsync();
            try
            {
                await socket.SendAsync(data, WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            catch (Exception)
            {
            }
            finally
            {
                sendLock.Release();
            }
        }

        private async Task AcceptTcp()
        {
            while (!_stop.IsCancellationRequested)
            {
                System.Net.Sockets.TcpClient client;
                try
                {
                    client = await _tcp.AcceptTcpClientAsync(_stop.Token);
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => HandleTcp(client));
            }
        }

        private async Task HandleTcp(System.Net.Sockets.TcpClient client)
        {
            var stream = client.GetStream();
            var sendLock = new SemaphoreSlim(1, 1);
            var header = new byte[4];
            try
            {
                while (true)
                {
                    await stream.ReadExactlyAsync(header, _stop.Token);
                    var data = new byte[System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(header)];
                    await stream.ReadExactlyAsync(data, _stop.Token);
                    var request = PRequest.Parser.ParseFrom(data);
                    await WriteTcp(stream, sendLock, HandleTcpRequest(client, stream, sendLock, request));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Unsubscribe(client);
                client.Dispose();
            }
        }

        private PResponse HandleTcpRequest(System.Net.Sockets.TcpClient client, NetworkStream stream, SemaphoreSlim sendLock, PRequest request)
        {
            var response = new PResponse { Trx = request.Trx, Ping = request.Ping };
            if (request.Token.IsEmpty)
            {
                response.Status = PStatus.Error;
                response.StatusDescription = "token required";
                return response;
            }

            var token = Convert.ToHexStringLower(request.Token.ToByteArray());
            var account = GetAccount(token, request.Referrer);
            if (request.Connection?.Type == PRequestType.Subscribe)
            {
                if (_tcpRules.TryGetValue(request.Module, out var gameRules) && gameRules == Rocket)
                {
                    _gameSubscribers[client] = (token, r => _ = WriteTcp(stream, sendLock, r), null);
                }

                Subscribe(token, client, (acc, amount) =>
                {
                    var push = new PResponse
                    {
                        Events = { new PEvent { Type = PEventType.BalanceChanged, Amount = amount, Token = request.Token, AdditionalId = request.Referrer } },
                        Balances = { new[] { acc, account }.Distinct().Select(a => new PBalance { Value = a.Balance, Referrer = (ulong)a.Referrer, Place = 1 }) }
                    };
                    if (_tcpRules.TryGetValue(request.Module, out var pushRules))
                    {
                        pushRules.Push(acc, request, push);
                    }
                    _ = WriteTcp(stream, sendLock, push);
                });
            }

            response.Balances.Add(new PBalance { Value = account.Balance, Referrer = (ulong)request.Referrer, Place = 1 });
            if (_tcpRules.TryGetValue(request.Module, out var rules))
            {
                rules.Handle(account, request, response);
            }

            return response;
        }

        private static async Task WriteTcp(NetworkStream stream, SemaphoreSlim sendLock, PResponse response)
        {
            var data = response.ToByteArray();
            var packet = new byte[4 + data.Length];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(packet, data.Length);
            data.CopyTo(packet, 4);
            await sendLock.WaitAsync();
            try
            {
                await stream.WriteAsync(packet);
            }
            catch (Exception)
            {
            }
            finally
            {
                sendLock.Release();
            }
        }

        public void Dispose()
        {
            Rocket.Dispose();
            _stop.Cancel();
            _http.Close();
            _tcp.Stop();
        }
    }
}
