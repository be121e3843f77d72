/*
 * States of a jackpot item: ready or won.
 */
namespace BelsaLio.Common.Models
{
    public enum EJackpotItemState
    {
        Ready,
        Win
    }
}
