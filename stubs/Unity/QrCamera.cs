// Stand-in for the device camera and its QR decoder: hands on the text the host typed, and none when nothing was typed.
namespace UnityEngine
{
    public static class QrCamera
    {
        private static string _typed;

        public static void Type(string text) => _typed = text;

        public static string Read()
        {
            var text = _typed;
            _typed = null;
            return text;
        }
    }
}
