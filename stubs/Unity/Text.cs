// Stand-in for the Unity engine's packages: TextMeshPro texts and Coffee's UIParticle.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [field: SerializeField] public string text { get; set; } = "";

        public float alpha
        {
            get => color.a;
            set => color = new Color(color.r, color.g, color.b, value);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

namespace Coffee.UIExtensions
{
    public class UIParticle : MonoBehaviour
    {
        [field: SerializeField] public float scale { get; set; } = 1;

        /// <summary>
        /// Empty here, so nothing plays, unlike Coffee's UIParticle, which drives its particle
        /// systems.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear()
        {
        }
    }
}
