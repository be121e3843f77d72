namespace SolreTec.TestBots
{
    public class DeviceNamesUpdater
    {
    }
}
