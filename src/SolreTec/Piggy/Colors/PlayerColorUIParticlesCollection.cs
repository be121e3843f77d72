/*
 * Maps 1-based player indexes onto the particle array, so player 1 gets element 0; indexes below 1
 * or past the end return null.
 */
using Coffee.UIExtensions;
using UnityEngine;

namespace SolreTec.Piggy.Colors
{
    public class PlayerColorUIParticlesCollection : MonoBehaviour
    {
        [SerializeField] private UIParticle[] _particles = new UIParticle[0];

        public UIParticle GetParticle(int playerIndex)
        {
            return playerIndex > 0 && playerIndex <= _particles.Length ? _particles[playerIndex - 1] : null;
        }
    }
}
