/*
 * Sends and receives length-prefixed messages over one TcpClient. Connect starts an asynchronous
 * connect and a receive loop; each message is a big-endian length of InsertLengthToPacket bytes,
 * followed by that many payload bytes. Send builds the prefix and queues the write, and every
 * write waits for the connection and holds a one-slot semaphore so packets never interleave. Any
 * exception in receiving or sending closes the client. Dispose cancels pending reads, writes and
 * the connect.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace org.ElvoMex.Internal.Transports
{
    public class TcpTransport : ITransport
    {
        private readonly TcpClient _client = new TcpClient();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private Task _connected = Task.CompletedTask;
        private int _lengthSize;

        public bool IsConnected => _client.Connected;

        public void Connect(TcpConfig config, Action<byte[]> onReceive)
        {
            _lengthSize = config.InsertLengthToPacket;
            // Both the receive loop and every send await this task, so a send made before the
            // connection is up is held until it is.
            _connected = _client.ConnectAsync(config.Host, config.Port, _cancel.Token).AsTask();
            // Started without awaiting; its errors are caught inside the loop.
            _ = Receive(onReceive);
        }

        private async Task Receive(Action<byte[]> onReceive)
        {
            try
            {
                await _connected;
                var stream = _client.GetStream();
                var header = new byte[_lengthSize];
                while (true)
                {
                    // Fills the whole buffer or throws when the stream ends or the token is
                    // cancelled, which closes the client.
                    await stream.ReadExactlyAsync(header, _cancel.Token);
                    var data = new byte[ReadLength(header)];
                    await stream.ReadExactlyAsync(data, _cancel.Token);
                    onReceive(data);
                }
            }
            catch (Exception)
            {
                _client.Close();
            }
        }

        /// <summary>
        /// Reads the header as big-endian, so bytes 00 00 01 02 give 258. A four-byte header with
        /// its top bit set gives a negative length, the array allocation then throws, and the
        /// connection closes.
        /// </summary>
        private static int ReadLength(byte[] header)
        {
            var length = 0;
            foreach (var b in header)
            {
                length = (length << 8) | b;
            }

            return length;
        }

        public void Send(byte[] data)
        {
            var packet = new byte[_lengthSize + data.Length];
            // Writes the length from the last byte backwards, so 258 with a 4-byte prefix becomes
            // 00 00 01 02, matching ReadLength.
            for (int i = 0, length = data.Length; i < _lengthSize; i++, length >>= 8)
            {
                packet[_lengthSize - 1 - i] = (byte)length;
            }

            data.CopyTo(packet, _lengthSize);
            _ = SendAsync(packet);
        }

        private async Task SendAsync(byte[] packet)
        {
            // Only one write runs at a time, so two packets' bytes never mix on the stream.
            await _sendLock.WaitAsync();
            try
            {
                await _connected;
                await _client.GetStream().WriteAsync(packet, _cancel.Token);
            }
            catch (Exception)
            {
                _client.Close();
            }
            finally
            {
                _sendLock.Release();
            }
        }

        public void Dispose()
        {
            _cancel.Cancel();
            _client.Dispose();
        }
    }
}
