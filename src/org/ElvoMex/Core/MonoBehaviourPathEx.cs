/*
 * Subclass of MonoBehaviourPath that adds no members.
 */
namespace org.ElvoMex.Core
{
    public class MonoBehaviourPathEx : MonoBehaviourPath
    {
    }
}
