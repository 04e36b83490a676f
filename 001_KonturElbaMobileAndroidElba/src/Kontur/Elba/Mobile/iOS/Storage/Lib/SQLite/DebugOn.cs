/*
 * Process-wide mutable static flag that stays false until some code sets it.
 */
namespace Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite
{
    public static class DebugOn
    {
        public static bool Debug = false;
    }
}
