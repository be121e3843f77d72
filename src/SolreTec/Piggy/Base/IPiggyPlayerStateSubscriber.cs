/*
 * Receives piggy player state changes through SetState.
 */
namespace SolreTec.Piggy.Base
{
    public interface IPiggyPlayerStateSubscriber
    {
        void SetState(EPiggyPlayerStateType state);
    }
}
