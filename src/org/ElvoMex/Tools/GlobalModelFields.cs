/*
 * Gives typed static properties over string keys in the shared GlobalModel, grouped by area into
 * nested field classes, each held as a single static instance. Most setters only write to
 * GlobalModel, while the audio mute setters also persist the value through DataSaver. Getters read
 * GlobalModel on every access, so nothing is cached here.
 */
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using static org.ElvoMex.Core.Settings;

namespace org.ElvoMex.Tools
{
    public static class GlobalModelFields
    {
        public static AudioFields Audio { get; } = new AudioFields();
        public static ClientCfgFields ClientCfg { get; } = new ClientCfgFields();
        public static TestFields Test { get; } = new TestFields();
        public static WebFields Web { get; } = new WebFields();

        public static bool DisableLoginSystem
        {
            get => GlobalModel.GetBool("DisableLoginSystem");
            set => GlobalModel.Set("DisableLoginSystem", value);
        }

        /// <summary>
        /// "en" is used when no language has been stored.
        /// </summary>
        public static string Language => GlobalModel.GetString("Language", "en");

        public static bool LocalServerEnable => GlobalModel.GetBool("LocalServerEnable");

        public static IGameClientMainRequester MainGameClient
        {
            get => GlobalModel.Get<IGameClientMainRequester>("MainGameClient");
            set => GlobalModel.Set("MainGameClient", value);
        }

        public static Services Services
        {
            get => GlobalModel.Get<Services>("Services");
            set => GlobalModel.Set("Services", value);
        }

        public static long ReferrerId
        {
            get => GlobalModel.GetLong("ReferrerId");
            set => GlobalModel.Set("ReferrerId", value);
        }

        public class AudioFields
        {
            public bool MuteBgSound
            {
                get => GlobalModel.GetBool("MuteBgSound");
                set => SetSaved("MuteBgSound", value);
            }

            public bool MuteAllSound
            {
                get => GlobalModel.GetBool("MuteAllSound");
                set => SetSaved("MuteAllSound", value);
            }

            /// <summary>
            /// The value is saved globally, so the stored key equals the model key, for example
            /// "MuteBgSound".
            /// </summary>
            private static void SetSaved(string key, bool value)
            {
                GlobalModel.Set(key, value);
                DataSaver.Save(value, key);
            }
        }

        public class ClientCfgFields
        {
            public bool EnableLobby => GlobalModel.GetBool("EnableLobby");
            public string MainGameScene => GlobalModel.GetString("MainGameScene");
        }

        public class TestFields
        {
            public string DebugBaseUrl => GlobalModel.GetString("DebugBaseUrl");
        }

        public class WebFields
        {
            public bool SinglePlayerMode => GlobalModel.GetBool("SinglePlayerMode");
            public string GameSlug => GlobalModel.GetString("GameSlug");
            public string GameModule => GlobalModel.GetString("GameModule");
        }
    }
}
