/*
 * Declares an input-code enum with no named values.
 */
namespace SolreTec.Common.Device
{
    public enum ECustomInputCode
    {
    }
}
