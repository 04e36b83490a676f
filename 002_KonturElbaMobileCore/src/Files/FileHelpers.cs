/*
 * Helpers that turn an arbitrary name into a file-safe one and format a byte count as text.
 */
using System.IO;
using Kontur.Elba.Mobile.Core.Helpers;
 
namespace Kontur.Elba.Mobile.Core.Files
{
    public static class FileHelpers
    {
        public static string ClearFileName(string name)
        {
            var clearName = name.Split(Path.GetInvalidFileNameChars()).JoinStrings("_");
            return clearName.Trim().Replace(" ", "_");
        }
 
        public static string GetHumanFileSize(int size)
        {
            // Comparisons are strict and division is integer: 1048576 gives 1024 in the kilobyte
            // unit, and 3000 gives 2.
            if (size > 1048576)
                return (size / 1048576) + " МБ.";
            if (size > 1024)
                return (size / 1024) + " КБ.";
            return size + " Б.";
        }
    }
}
