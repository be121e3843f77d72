/*
 * Static wrappers that forward to CPath's easing methods with the same arguments and return
 * CPath's result. This lets easing be called as a function that takes the path first.
 */
namespace org.ElvoMex.Core.Path
{
    public static class EasingPath
    {
        /// <summary>
        /// No wrapper adds logic; the timing and interpolation are those of the matching CPath
        /// method.
        /// </summary>
        public static CPath EasingLinear(CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return path.EasingLinear(time, from, to, action);
        }

        public static CPath EasingQuadEaseIn(CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return path.EasingQuadEaseIn(time, from, to, action);
        }

        public static CPath EasingQuadEaseOut(CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return path.EasingQuadEaseOut(time, from, to, action);
        }

        public static CPath EasingCubicEaseOut(CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return path.EasingCubicEaseOut(time, from, to, action);
        }

        public static CPath EasingBounceEaseIn(CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return path.EasingBounceEaseIn(time, from, to, action);
        }
    }
}
