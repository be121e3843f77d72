/*
 * Adds no members, so children are laid out exactly as the base GridLayoutGroup lays them out.
 */
using UnityEngine.UI;

namespace org.ElvoMex.Tools
{
    public class CenteredGridLayoutGroup : GridLayoutGroup
    {
    }
}
