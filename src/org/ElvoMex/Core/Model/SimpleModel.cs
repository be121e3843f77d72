/*
 * Concrete DynamicModel adding nothing; Settings builds its models from it.
 */
namespace org.ElvoMex.Core.Model
{
    public class SimpleModel : DynamicModel
    {
    }
}
