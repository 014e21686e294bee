// Stand-in for UnityGoogleSheet (UGS): the global exception thrown when a sheet cell does not parse
// as its column's type. The generated tables catch it and take their "Value Parse Failed" path.
public class UGSValueParseException : System.Exception
{
    public UGSValueParseException(string message, System.Exception inner = null) : base(message, inner)
    {
    }
}
