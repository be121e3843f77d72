namespace org.ElvoMex.Core
{
    public static class CommonUtils
    {
        public static string Field(int index, string name) => $"P{index}{name}";

        public static string Event(int index, string name) => $"OnP{index}{name}";

        public static string FieldBalance(int index, string name) => Field(index, "Balance" + name);
    }
}
