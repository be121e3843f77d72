/*
 * Callback type for per-frame actions that receive the elapsed time.
 */
namespace org.ElvoMex.Core
{
    public delegate void TimeAction(float deltaTime);
}
