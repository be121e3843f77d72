/*
 * Builds event and flag names; for example, OnChanged("State") is "OnStateChanged".
 */
namespace org.ElvoMex.Core
{
    public static class Constants
    {
        public static string OnChanged(string field) => $"On{field}Changed";

        public static string BtnEnable(string button) => $"Btn{button}Enable";
    }
}
