/*
 * Implements ITransport over a ClientWebSocket whose address comes from the TCP config. Connect
 * starts the handshake and a background receive loop that waits for it. Sends also wait for the
 * handshake, and a semaphore puts them in series. Both loops swallow every exception, so a failed
 * connection or send produces no callback. Dispose cancels pending work before disposing the
 * socket.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using SolreTec.Internal.Proto.StellarPilot;
using UnityEngine;

namespace org.ElvoMex.Internal.Transports
{
    public class WebsocketTransport : ITransport
    {
        private readonly ClientWebSocket _socket = new ClientWebSocket();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private Task _connected = Task.CompletedTask;

        public bool IsConnected => _socket.State == WebSocketState.Open;

        public void Connect(TcpConfig config, Action<byte[]> onReceive)
        {
            // ConnectAsync is not awaited here; Receive and SendAsync await _connected instead, so
            // sends issued before the handshake finishes queue up behind it.
            _connected = _socket.ConnectAsync(GetUri(config), _cancel.Token);
            _ = Receive(onReceive);
        }

        private static Uri GetUri(TcpConfig config)
        {
            var path = config.WebSocketPath;
            if (path.Contains("://"))
            {
                return new Uri(path);
            }

            var baseUrl = WebHelper.GetBaseUrl(string.IsNullOrEmpty(config.WebSocketDebugUrl) ? Application.absoluteURL : config.WebSocketDebugUrl);
            return new Uri("ws" + baseUrl.Substring(4) + path);
        }

        private async Task Receive(Action<byte[]> onReceive)
        {
            // Frames are gathered until EndOfMessage; for example, a 20000-byte message takes at
            // least three reads (8192 + 8192 + 3616).
            var buffer = new byte[8192];
            try
            {
                await _connected;
                using var message = new MemoryStream();
                while (_socket.State == WebSocketState.Open)
                {
                    var result = await _socket.ReceiveAsync(buffer, _cancel.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }

                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        onReceive(message.ToArray());
                        // Resetting the length reuses one stream for all messages; ToArray above
                        // has already copied the bytes.
                        message.SetLength(0);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Send(byte[] data)
        {
            _ = SendAsync(data);
        }

        private async Task SendAsync(byte[] data)
        {
            // ClientWebSocket allows only one send at a time, so concurrent Send calls wait their
            // turn here.
            await _sendLock.WaitAsync();
            try
            {
                await _connected;
                await _socket.SendAsync(data, WebSocketMessageType.Binary, true, _cancel.Token);
            }
            catch (Exception)
            {
            }
            finally
            {
                _sendLock.Release();
            }
        }

        public void Dispose()
        {
            // Pending connect, receive and send calls share this token, so they are cancelled as
            // the socket goes away.
            _cancel.Cancel();
            _socket.Dispose();
        }
    }
}
