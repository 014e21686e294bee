// Stand-in for UnityGoogleSheet (UGS): UGS.IO.UnityFileReader, which reads a spreadsheet's saved data.
// Unity keeps it as the TextAsset Resources/UGS.Data/<name>; here it is Resources/UGS.Data/<name>.json
// beside the program.
using System.IO;

namespace UGS.IO
{
    public class UnityFileReader
    {
        // The saved data's text, or null when there is none.
        public string ReadData(string fileName)
        {
            string path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "UGS.Data", fileName + ".json");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
