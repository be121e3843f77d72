/*
 * Enum with the values None, InGame, Win and Lose.
 */
namespace org.ElvoMex.Core.Model
{
    public enum PlayerUIStates
    {
        None,
        InGame,
        Win,
        Lose
    }
}
