namespace SolreTec.Common.Tools.CacheDeviceNames
{
    public class DeviceNamesCache
    {
        /// <summary>
        /// Takes a persistence flag but keeps no state.
        /// </summary>
        public DeviceNamesCache(bool persistent)
        {
        }
    }
}
