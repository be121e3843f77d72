/*
 * Player pilot states, and an interface for objects told about a player's state.
 */
namespace RocketGame
{
    public enum EPilotPlayerStateType
    {
        Empty,
        Ready,
        WaitPlay,
        Bet,
        Play,
        Win,
        Lose
    }

    public interface IPlayerStateSubscriber
    {
        void SetState(EPilotPlayerStateType type);
    }
}
