/*
 * Lists the failure kinds that a camera scan reports to its error callback.
 */
namespace org.ElvoMex.Tools.Internal
{
    public enum ECameraError
    {
        Unknown,
        NotInitialized,
        NoCamera,
        PermissionDenied,
        IncorrectFormat
    }
}
