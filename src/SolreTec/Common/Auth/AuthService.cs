/*
 * Client for phone-based sign-up over HTTP: it checks the phone format locally, posts a phone
 * number to request a one-time code, then posts phone, code and key to register and reads back a
 * JSON token. Both calls are cold observables, so nothing is sent until subscription, and a
 * non-success status arrives as an error on the stream.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.RegularExpressions;

namespace SolreTec.Common.Auth
{
    public class AuthService
    {
        public class AuthToken
        {
            public string token { get; set; }
        }

        /// <summary>
        /// Needs a leading plus and then 10 to 15 digits only: "+12345678901" (11 digits) passes,
        /// while "12345678901" and "+123" fail.
        /// </summary>
        private static readonly Regex _phoneFormat = new Regex(@"^\+\d{10,15}$");

        private readonly HttpClient _http;
        private readonly string _defaultStartPhone;

        /// <summary>
        /// Static slot for a shared instance; nothing here assigns it.
        /// </summary>
        public static AuthService Instance { get; set; }

        public AuthService(string baseUrl, string defaultStartPhone)
        {
            // Relative paths such as "auth/otp" resolve against this base, so a base with a path
            // segment needs a trailing slash to keep it.
            _http = new HttpClient { BaseAddress = new Uri(baseUrl) };
            _defaultStartPhone = defaultStartPhone;
        }

        public string GetDefaultStartPhone()
        {
            return _defaultStartPhone;
        }

        public bool IsValidPhoneFormat(string phone)
        {
            return phone != null && _phoneFormat.IsMatch(phone);
        }

        public IObservable<Unit> SendOTP(string phone)
        {
            return Observable.FromAsync(async () =>
            {
                var res = await _http.PostAsJsonAsync("auth/otp", new { phone });
                res.EnsureSuccessStatusCode();
                return Unit.Default;
            });
        }

        public IObservable<AuthToken> RegisterWithOTP(string phone, string otp, string key)
        {
            return Observable.FromAsync(async () =>
            {
                var res = await _http.PostAsJsonAsync("auth/register", new { phone, otp, key });
                res.EnsureSuccessStatusCode();
                return await res.Content.ReadFromJsonAsync<AuthToken>();
            });
        }
    }
}
