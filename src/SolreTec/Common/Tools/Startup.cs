/*
 * Boots the client once per app run: the first instance survives scene loads, loads settings from
 * an embedded JSON resource into GlobalModel, sets up auth and shared services, and then picks a
 * web or TCP game client. In TCP mode, each frame it replaces the client when the token service's
 * token changes, disposes the replaced client a frame later, and ticks the current client.
 * Destroying the kept instance clears the static state and disposes its clients.
 */
using System.Collections.Generic;
using System.Text.Json;
using Google.Protobuf;
using org.ElvoMex.Core;
using org.ElvoMex.Internal;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Auth;
using SolreTec.Common.Internal.TcpClient;
using SolreTec.WebInternal;
using UnityEngine;
using UnityEngine.SceneManagement;
using static org.ElvoMex.Core.Settings;

namespace SolreTec.Common.Tools
{
    public class Startup : MonoBehaviourTool
    {
        [SerializeField] private string _settingsFile = "ClientSettings.json";

        /// <summary>
        /// The instance that owns global setup; later copies destroy themselves in Init.
        /// </summary>
        private static Startup _instance;
        private GameTcpClient _client;
        private GameTcpClient _oldClient;
        private ByteString _clientToken;

        public static bool IsInitialized { get; private set; }

        public Startup()
        {
            AddAwake(Init);
            AddUpdate(UpdateClient);
            AddDestroy(DestroyThis);
        }

        private void Init()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);
            LoadSettings(_settingsFile);
            // Reads ServerHost and ServerPort, so it relies on LoadSettings having filled
            // GlobalModel on the line before.
            AuthService.Instance = new AuthService($"http://{GlobalModel.GetString("ServerHost")}:{GlobalModel.GetInt("ServerPort")}/", GlobalModel.GetString("DefaultStartPhone"));
            GlobalModelFields.Services = new Services(new TokenService(), new QrScannerService());
            if (GlobalModel.GetBool("WebClient"))
            {
                ConnectWeb();
            }
            else
            {
                Connect();
            }
            IsInitialized = true;
        }

        public static void LoadSettings(string file)
        {
            using var stream = typeof(Startup).Assembly.GetManifestResourceStream(file);
            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(stream))
            {
                // The stored text comes from WebUtils.GetParamValue, given the key and the JSON
                // value's text; the JSON kind then decides which type it is stored as.
                var value = WebUtils.GetParamValue(pair.Key, pair.Value.ToString());
                switch (pair.Value.ValueKind)
                {
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        GlobalModel.Set(pair.Key, bool.Parse(value));
                        break;
                    case JsonValueKind.Number:
                        // Numeric settings must be whole numbers within int range, because they go
                        // through int.Parse.
                        GlobalModel.Set(pair.Key, int.Parse(value));
                        break;
                    default:
                        GlobalModel.Set(pair.Key, value);
                        break;
                }
            }
        }

        private void Connect()
        {
            // The token used to connect is kept so that UpdateClient can tell when the token
            // service hands out a new one.
            _clientToken = GlobalModelFields.Services.TokenService.Token;
            _client = new GameTcpClient(new TcpConfig
            {
                Host = GlobalModel.GetString("ServerHost"),
                Port = GlobalModel.GetInt("ServerTcpPort"),
                SendTimeoutMs = 5000,
                PingTimeLoopMs = 2000
            }, _clientToken)
            {
                ClientVersion = GlobalModel.GetString("ClientVersion")
            };
            GlobalModelFields.MainGameClient = _client;
        }

        private void ConnectWeb()
        {
            GalleNoTools.LoadInfo();
            // DebugBaseUrl falls back to the ServerHost and ServerPort address only when it is
            // empty.
            if (string.IsNullOrEmpty(GlobalModelFields.Test.DebugBaseUrl))
            {
                GlobalModel.Set("DebugBaseUrl", $"http://{GlobalModel.GetString("ServerHost")}:{GlobalModel.GetInt("ServerPort")}/");
            }
            GlobalModelFields.MainGameClient = gameObject.AddComponent<WebGameClient>();
        }

        private void UpdateClient()
        {
            // Web mode never sets _client, so this per-frame work runs only in TCP mode.
            if (_client == null)
            {
                return;
            }
            // Disposes a client that was replaced on the previous frame, so it stays alive for one
            // frame after Connect swaps in a new one.
            _oldClient?.Dispose();
            _oldClient = null;
            if (!_clientToken.Equals(GlobalModelFields.Services.TokenService.Token))
            {
                _oldClient = _client;
                Connect();
                SceneLogger.ChangeScene(SceneManager.GetActiveScene().name);
            }
            _client.Update(Time.deltaTime);
        }

        private void DestroyThis()
        {
            // Duplicates destroyed in Init reach here too, and they must not clear the kept
            // instance's state.
            if (_instance != this)
            {
                return;
            }
            _instance = null;
            IsInitialized = false;
            _oldClient?.Dispose();
            _client?.Dispose();
        }
    }
}
