// Stand-in for UnityGoogleSheet (UGS): the v2 protocol models exchanged with the Google web app, and the
// global IHttpProtcol interface that UGS.UnityPlayerWebRequest implements.
using System;
using System.Collections.Generic;
using GoogleSheet.Protocol.v2.Req;
using GoogleSheet.Protocol.v2.Res;

namespace GoogleSheet.Protocol.v2.Req
{
    // Asks for every table of one spreadsheet.
    public class ReadSpreadSheetReqModel
    {
        public string spreadSheetID;

        public ReadSpreadSheetReqModel(string spreadSheetID)
        {
            this.spreadSheetID = spreadSheetID;
        }
    }

    // Stores one row (values in column order) into the table of sheetID, by its key (the first cell).
    public class WriteObjectReqModel
    {
        public string spreadSheetID;
        public string sheetID;
        public string key;
        public string[] values;

        public WriteObjectReqModel(string spreadSheetID, string sheetID, string key, string[] values)
        {
            this.spreadSheetID = spreadSheetID;
            this.sheetID = sheetID;
            this.key = key;
            this.values = values;
        }
    }
}

namespace GoogleSheet.Protocol.v2.Res
{
    // A spreadsheet's tables: table name -> "field : type" column -> cells, columns in field order.
    // Also the shape of the saved data under Resources/UGS.Data/.
    public class ReadSpreadSheetResult
    {
        public Dictionary<string, Dictionary<string, List<string>>> jsonObject;
    }

    // The answer to a write; callers only wait for it.
    public class WriteObjectResult
    {
    }
}

public interface IHttpProtcol
{
    void ReadSpreadSheet(ReadSpreadSheetReqModel model, Action<Exception> errorResponse, Action<ReadSpreadSheetResult> callback);

    void WriteObject(WriteObjectReqModel model, Action<Exception> errorResponse, Action<WriteObjectResult> callback);
}
