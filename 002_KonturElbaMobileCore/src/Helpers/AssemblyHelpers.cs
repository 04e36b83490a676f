/*
 * Checks whether an assembly's simple name starts with a fixed prefix; the Assembly overload reads
 * the name and passes it to the AssemblyName overload.
 */
using System.Reflection;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class AssemblyHelpers
    {
        public static bool IsOur(this Assembly assembly)
        {
            return assembly.GetName().IsOur();
        }

        public static bool IsOur(this AssemblyName assemblyName)
        {
            return assemblyName.Name.StartsWith("Elba");
        }
    }
}
