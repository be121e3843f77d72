/*
 * Plain-class base with one CPath that subclasses advance by calling DoUpdate.
 */
using org.ElvoMex.Core.Path;

namespace org.ElvoMex.Core
{
    public class SimpleBehaviourTool
    {
        protected CPath Path { get; } = new CPath();

        protected void DoUpdate(float deltaTime)
        {
            Path.DoUpdate(deltaTime);
        }
    }
}
