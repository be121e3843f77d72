/*
 * Bot-side type built from a device name cache, a bot game client, a module and a model.
 */
using org.ElvoMex.Core.Model;
using SolreTec.Common.Tools.CacheDeviceNames;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.TestBots
{
    public class DeviceNamesUpdater
    {
        public DeviceNamesUpdater(DeviceNamesCache cache, ITestBotGameClient client, PModule module, DynamicModel model)
        {
        }
    }
}
