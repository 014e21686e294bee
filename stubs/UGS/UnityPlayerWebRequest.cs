// Stand-in for UnityGoogleSheet (UGS): UGS.UnityPlayerWebRequest, which talks to the Google web app.
// Here the web app is a folder of spreadsheets: the environment variable UGS_SPREADSHEETS, else
// Spreadsheets/ beside the program. A spreadsheet is <spreadSheetID>.json, shaped like the saved data plus
// the sheet ids of its tables: {"jsonObject": {"<table>": {"<field> : <type>": ["cell", ...]}},
// "sheetIds": {"<sheetID>": "<table>"}}. Answers are given at once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.IO;
using GoogleSheet.Protocol.v2.Req;
using GoogleSheet.Protocol.v2.Res;
using Newtonsoft.Json;

namespace UGS
{
    public class UnityPlayerWebRequest : IHttpProtcol
    {
        public static UnityPlayerWebRequest Instance { get; } = new UnityPlayerWebRequest();

        private class Spreadsheet
        {
            public Dictionary<string, Dictionary<string, List<string>>> jsonObject = new Dictionary<string, Dictionary<string, List<string>>>();
            public Dictionary<string, string> sheetIds = new Dictionary<string, string>();
        }

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("UGS_SPREADSHEETS");
                return string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "Spreadsheets") : folder;
            }
        }

        // Answers every table of the spreadsheet, or calls errorResponse when it is missing or unreadable.
        public void ReadSpreadSheet(ReadSpreadSheetReqModel model, Action<Exception> errorResponse, Action<ReadSpreadSheetResult> callback)
        {
            Spreadsheet sheet;
            try
            {
                sheet = Open(model.spreadSheetID);
            }
            catch (Exception e)
            {
                errorResponse?.Invoke(e);
                return;
            }
            callback?.Invoke(new ReadSpreadSheetResult { jsonObject = sheet.jsonObject });
        }

        // Replaces the row whose first cell is the key in the table of the sheet id, or appends the row; saves.
        public void WriteObject(WriteObjectReqModel model, Action<Exception> errorResponse, Action<WriteObjectResult> callback)
        {
            try
            {
                Spreadsheet sheet = Open(model.spreadSheetID);
                if (!sheet.sheetIds.TryGetValue(model.sheetID, out string tableName) || !sheet.jsonObject.TryGetValue(tableName, out var table))
                    throw new KeyNotFoundException($"Spreadsheet {model.spreadSheetID} has no table of sheet id {model.sheetID}");

                var columns = new List<List<string>>(table.Values);
                if (columns.Count != model.values.Length)
                    throw new ArgumentException($"Table {tableName} has {columns.Count} columns, the row has {model.values.Length} values");

                int row = columns.Count == 0 ? -1 : columns[0].IndexOf(model.key);
                for (int j = 0; j < columns.Count; j++)
                {
                    if (row >= 0) columns[j][row] = model.values[j];
                    else columns[j].Add(model.values[j]);
                }

                File.WriteAllText(PathOf(model.spreadSheetID), JsonConvert.SerializeObject(sheet, Formatting.Indented));
            }
            catch (Exception e)
            {
                errorResponse?.Invoke(e);
                return;
            }
            callback?.Invoke(new WriteObjectResult());
        }

        private static string PathOf(string spreadSheetID) => Path.Combine(Folder, spreadSheetID + ".json");

        private static Spreadsheet Open(string spreadSheetID)
        {
            string path = PathOf(spreadSheetID);
            if (!File.Exists(path))
                throw new FileNotFoundException($"No spreadsheet {spreadSheetID} in {Folder}", path);
            Spreadsheet sheet = JsonConvert.DeserializeObject<Spreadsheet>(File.ReadAllText(path));
            if (sheet?.jsonObject == null)
                throw new InvalidDataException($"Spreadsheet {spreadSheetID} has no jsonObject");
            sheet.sheetIds ??= new Dictionary<string, string>();
            return sheet;
        }
    }
}
