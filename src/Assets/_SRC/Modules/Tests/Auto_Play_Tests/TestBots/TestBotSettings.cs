using static org.ElvoMex.Core.Settings;

namespace SolreTec.TestBots
{
    public class TestBotSettings
    {
        public string Host => $"http://{TcpHost}:{GlobalModel.GetInt("ServerPort")}";
        public string TcpHost => GlobalModel.GetString("ServerHost");
        public int TcpPort => GlobalModel.GetInt("ServerTcpPort");
        public int Devices => GlobalModel.GetInt("BotDevices");
        public int Players => GlobalModel.GetInt("BotPlayers");
        public bool Web => GlobalModel.GetBool("BotWeb");
        public string LogFile => GlobalModel.GetString("BotLogFile");
    }
}
