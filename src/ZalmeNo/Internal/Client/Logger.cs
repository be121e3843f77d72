/*
 * Declares a static Logger class that has no members.
 */
namespace ZalmeNo.Internal.Client
{
    public static class Logger
    {
    }
}
