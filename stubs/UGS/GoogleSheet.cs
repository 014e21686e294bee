// Stand-in for UnityGoogleSheet (UGS): the marker interface of generated sheet tables, the [TableStruct]
// attribute, and the placeholder types of namespaces that the tables import but never use.
namespace GoogleSheet
{
    // Every generated table class implements it; UnityGoogleSheet.LoadAllData finds tables by it.
    public interface ITable
    {
    }
}

namespace GoogleSheet.Attribute
{
    // Marks a generated table class.
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TableStructAttribute : System.Attribute
    {
    }
}

namespace GoogleSheet.Debug
{
    // Placeholder: the tables import GoogleSheet.Debug but call nothing in it.
    public static class SheetDebugPlaceholder
    {
    }
}

namespace GoogleSheet.Util
{
    // Placeholder: the tables import GoogleSheet.Util but call nothing in it.
    public static class SheetUtilPlaceholder
    {
    }
}

namespace UGS.Utility
{
    // Placeholder: the tables import UGS.Utility but call nothing in it.
    public static class UgsUtilityPlaceholder
    {
    }
}
