// Stands in for the sign-in service: SendOTP prints the code on the server's console, RegisterWithOTP checks it
// and answers a new token, and a phone already registered answers 409.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
    internal sealed class SignIn
    {
        private const int BadRequestCode = 400;
        private const int UnauthorizedCode = 401;
        private const int ConflictCode = 409;

        private readonly ConcurrentDictionary<string, string> _codes = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();

        private class Request
        {
            public string phone { get; set; }
            public string otp { get; set; }
            public string key { get; set; }
        }

        public async Task Handle(HttpListenerContext context, string action)
        {
            var request = await JsonSerializer.DeserializeAsync<Request>(context.Request.InputStream);
            var (code, body) = action switch
            {
                "otp" => SendOtp(request),
                "register" => Register(request),
                _ => (BadRequestCode, "{}")
            };
            var data = System.Text.Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = data.Length;
            await context.Response.OutputStream.WriteAsync(data);
            context.Response.Close();
        }

        private (int, string) SendOtp(Request request)
        {
            if (string.IsNullOrEmpty(request?.phone))
            {
                return (BadRequestCode, "{}");
            }
            var code = Random.Shared.Next(0, 100_000).ToString("00000");
            _codes[request.phone] = code;
            Console.WriteLine($"[sign-in] OTP for {request.phone}: {code}");
            return ((int)HttpStatusCode.OK, "{}");
        }

        private (int, string) Register(Request request)
        {
            if (request?.phone == null || !_codes.TryGetValue(request.phone, out var code) || code != request.otp)
            {
                return (UnauthorizedCode, "{}");
            }
            if (_tokens.ContainsKey(request.phone))
            {
                return (ConflictCode, "{}");
            }
            var token = Convert.ToHexStringLower(Guid.NewGuid().ToByteArray());
            _tokens[request.phone] = token;
            _codes.TryRemove(request.phone, out _);
            return ((int)HttpStatusCode.OK, JsonSerializer.Serialize(new { token }));
        }
    }
}
