/*
 * Empty component that also runs in edit mode; it has no behaviour.
 */
using UnityEngine;

namespace SolreTec.Plinko.Generator
{
    [ExecuteInEditMode]
    public class NailsGeneratorTriangle : MonoBehaviour
    {
    }
}
