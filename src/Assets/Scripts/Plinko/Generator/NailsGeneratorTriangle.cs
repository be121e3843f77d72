using UnityEngine;
using UnityEngine.U2D;

namespace SolreTec.Plinko.Generator
{
    [ExecuteInEditMode]
    public class NailsGeneratorTriangle : MonoBehaviour
    {
    }
}
