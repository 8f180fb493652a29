/*
 * Returns the title and GUID declared as attributes on the assembly that contains this class,
 * reading them afresh on each call.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace ApplicationEx
{
    public static class MyApplication
    {
        public static string Title()
        {
            // This is the assembly holding this code, which may differ from the program's entry
            // assembly.
            Assembly assembly = Assembly.GetExecutingAssembly();
            object[] aobjAttributes = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            // With no title attribute the array is empty and this index throws.
            AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)aobjAttributes[0];
            return titleAttribute.Title;
        }

        public static string GUID()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            object[] aobjAttributes = assembly.GetCustomAttributes(typeof(GuidAttribute), false);
            // With no Guid attribute the array is empty and this index throws.
            GuidAttribute guidAttribute = (GuidAttribute)aobjAttributes[0];
            return guidAttribute.Value;
        }

    }
}
