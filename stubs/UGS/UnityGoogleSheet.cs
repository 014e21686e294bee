// Stand-in for UnityGoogleSheet (UGS): UGS.UnityGoogleSheet, which reports table errors and loads
// every generated table from its saved data.
using System;
using System.Linq;
using System.Reflection;
using GoogleSheet;

namespace UGS
{
    public static class UnityGoogleSheet
    {
        public static void OnTableError(Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }

        // Calls the static Load of every ITable class in the assemblies that use UGS, with its default
        // arguments (Load(false) or Load()), so each table fills its list once.
        public static void LoadAllData()
        {
            var tables = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UGS"))
                .SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && typeof(ITable).IsAssignableFrom(t))
                .OrderBy(t => t.FullName, StringComparer.Ordinal);

            foreach (System.Type table in tables)
            {
                MethodInfo load = table.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .Where(m => m.Name == "Load" && m.GetParameters().All(p => p.HasDefaultValue))
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (load == null) continue;

                try
                {
                    load.Invoke(null, load.GetParameters().Select(p => p.DefaultValue).ToArray());
                }
                catch (TargetInvocationException e)
                {
                    OnTableError(e.InnerException ?? e);
                }
            }
        }

        private static System.Type[] LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }
    }
}
