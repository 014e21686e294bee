// Stand-in for UnityGoogleSheet (UGS): GoogleSheet.Type.TypeMap, the map from a sheet column's type name
// ("int", "List<int>", ...) to a System.Type, and from a System.Type (or an enum's name) to the converter
// that reads a cell into a value and writes a value back into a cell. List cells are comma-separated.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GoogleSheet.Type
{
    // Reads one cell into a value and writes a value into a cell.
    public class CellConverter
    {
        private readonly Func<string, object> read;
        private readonly Func<object, string> write;

        public CellConverter(Func<string, object> read, Func<object, string> write)
        {
            this.read = read;
            this.write = write;
        }

        public object Read(string cell) => read(cell);

        public string Write(object value) => write(value);
    }

    public static class TypeMap
    {
        // Column type name -> field type.
        public static Dictionary<string, System.Type> StrMap = new Dictionary<string, System.Type>();
        // Field type -> converter.
        public static Dictionary<System.Type, CellConverter> Map = new Dictionary<System.Type, CellConverter>();
        // Enum name (no namespace) -> converter parsing the enum's value names.
        public static Dictionary<string, CellConverter> EnumMap = new Dictionary<string, CellConverter>();

        private static readonly HashSet<Assembly> scannedAssemblies = new HashSet<Assembly>();
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Init()
        {
            if (StrMap.Count == 0)
            {
                Add("int", s => int.Parse(s.Trim(), NumberStyles.Integer, Inv), v => ((int)v).ToString(Inv));
                Add("float", s => float.Parse(s.Trim(), NumberStyles.Float, Inv), v => ((float)v).ToString(Inv));
                Add("double", s => double.Parse(s.Trim(), NumberStyles.Float, Inv), v => ((double)v).ToString(Inv));
                Add("string", s => s ?? "", v => (string)v ?? "");
                Add("bool", s => bool.Parse(s.Trim()), v => (bool)v ? "TRUE" : "FALSE");
                Add("List<int>", s => SplitList(s).Select(x => int.Parse(x, NumberStyles.Integer, Inv)).ToList(),
                    v => JoinList(((List<int>)v)?.Select(x => x.ToString(Inv))));
                Add("List<string>", s => SplitList(s).ToList(), v => JoinList((List<string>)v));
            }
            AddEnums();
        }

        private static void Add<T>(string name, Func<string, T> read, Func<object, string> write)
        {
            StrMap[name] = typeof(T);
            Map[typeof(T)] = new CellConverter(cell => Parse(name, cell, read), write);
        }

        private static object Parse<T>(string typeName, string cell, Func<string, T> read)
        {
            try
            {
                return read(cell ?? "");
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new UGSValueParseException($"'{cell}' is not a valid {typeName}", e);
            }
        }

        private static IEnumerable<string> SplitList(string cell)
        {
            if (string.IsNullOrWhiteSpace(cell)) return Enumerable.Empty<string>();
            return cell.Split(',').Select(x => x.Trim());
        }

        private static string JoinList(IEnumerable<string> items) => items == null ? "" : string.Join(",", items);

        // Enums of the assemblies that use UGS (the game's), by name; the first of a name wins.
        private static void AddEnums()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (scannedAssemblies.Contains(assembly)) continue;
                scannedAssemblies.Add(assembly);
                if (!assembly.GetReferencedAssemblies().Any(a => a.Name == "UGS")) continue;

                System.Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }

                foreach (System.Type type in types)
                {
                    if (!type.IsEnum || EnumMap.ContainsKey(type.Name)) continue;
                    System.Type enumType = type;
                    EnumMap[type.Name] = new CellConverter(
                        cell => Parse(enumType.Name, cell, s =>
                        {
                            string name = s.Trim();
                            if (!Enum.GetNames(enumType).Contains(name))
                                throw new FormatException($"{name} is not a {enumType.Name}");
                            return Enum.Parse(enumType, name);
                        }),
                        v => v?.ToString() ?? "");
                }
            }
        }
    }
}
