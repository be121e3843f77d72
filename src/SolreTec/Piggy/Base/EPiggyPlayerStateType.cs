/*
 * Player panel states; PiggyGameClient casts each place's server status to this type.
 */
namespace SolreTec.Piggy.Base
{
    public enum EPiggyPlayerStateType
    {
        None,
        Play,
        Win,
        WinInfo,
        Jp
    }
}
