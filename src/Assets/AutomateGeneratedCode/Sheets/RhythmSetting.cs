/*
 * Builds RhythmSetting rows from a sheet and caches them in a static list and in a dictionary
 * keyed by judgeType. Load reads a stored JSON copy and LoadFromGoogle reads the live sheet; both
 * feed its column map into CommonLoad. CommonLoad parses every cell with the reader that
 * GoogleSheet.Type.TypeMap holds for the column's type and sets the public fields by reflection.
 * GetList and GetDictionary load on first use through the shared isLoaded flag, which also decides
 * whether a parse replaces the cache. Write sends one object back as a row.
 */
namespace RhythmDB_Sheet {
    using GoogleSheet.Attribute;
    
    
    [TableStructAttribute()]
    public class RhythmSetting: GoogleSheet.ITable {
        /// <summary>
        /// Key of RhythmSettingMap. A duplicate judgeType makes Dictionary.Add throw after the try
        /// block, so the load stops.
        /// </summary>
        public string judgeType;

        public int bitWidth;

        public float firstCountDown;

        /// <summary>
        /// Like the int, float and string fields, this needs a reader for its type in TypeMap,
        /// found through the type text in its column header.
        /// </summary>
        public double judgeTime;

        public int score;

        public int hpChange;

        public int isComboMaintained;

        /// <summary>
        /// Shared by the getters, Load and CommonLoad. It stays false after a null read or a parse
        /// failure, so the next getter call loads again.
        /// </summary>
        private static bool isLoaded = false;

        private static string spreadSheetID = "RHYTHM_SPREADSHEET_ID";

        private static string sheetID = "0";

        private static UGS.IO.UnityFileReader reader = new UGS.IO.UnityFileReader();

        public delegate void OnLoadedFromGoogleSheets(System.Collections.Generic.List<RhythmSetting> loadedList, System.Collections.Generic.Dictionary<string, RhythmSetting> loadedDictionary);

        /// <summary>
        /// Replaced, not cleared, on reload, so a dictionary obtained earlier keeps the old
        /// settings.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, RhythmSetting> RhythmSettingMap = new System.Collections.Generic.Dictionary<string, RhythmSetting>();

        public static System.Collections.Generic.List<RhythmSetting> RhythmSettingList = new System.Collections.Generic.List<RhythmSetting>();

        public static System.Collections.Generic.List<RhythmSetting> GetList() {
            if (!isLoaded) {
                Load();
            }
            return RhythmSettingList;
        }

        /// <summary>
        /// On first call this triggers Load. If nothing could be read, the initial empty dictionary
        /// is returned.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, RhythmSetting> GetDictionary() {
            if (!isLoaded) {
                Load();
            }
            return RhythmSettingMap;
        }

        /// <summary>
        /// Returns immediately when already loaded unless forceReload is set. Nothing changes when
        /// the reader yields null or CommonLoad returns null after a parse failure.
        /// </summary>
        public static void Load(bool forceReload=false) {
            if ((isLoaded && (forceReload == false))) {
                return;
            }
            string jsonStr = reader.ReadData("RhythmDB_Sheet");
            if ((jsonStr != null)) {
                GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult sheet = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult>(jsonStr);
                if ((CommonLoad(sheet.jsonObject, forceReload).Item1 == null)) {
                    return;
                }
                // Reached with empty collections when the sheet has no columns, because CommonLoad
                // returns before setting the flag in that case.
                if ((isLoaded == false)) {
                    isLoaded = true;
                }
            }
        }

        /// <summary>
        /// Completes in the request callback. With updateCurrentData false and a cache already
        /// present, onLoaded receives fresh rows that the cache does not take. A parse failure
        /// yields (null, null), and request errors go to OnError.
        /// </summary>
        public static void LoadFromGoogle(System.Action<System.Collections.Generic.List<RhythmSetting>, System.Collections.Generic.Dictionary<string, RhythmSetting>> onLoaded, bool updateCurrentData=false) {
            ((IHttpProtcol)UGS.UnityPlayerWebRequest.Instance).ReadSpreadSheet(new GoogleSheet.Protocol.v2.Req.ReadSpreadSheetReqModel(spreadSheetID), OnError, ((System.Action<GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult>)((GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult data) => {
                        (System.Collections.Generic.List<RhythmSetting>, System.Collections.Generic.Dictionary<string, RhythmSetting>) result = CommonLoad(data.jsonObject, updateCurrentData);
                        onLoaded?.Invoke(result.Item1, result.Item2);
                    })));
        }

        /// <summary>
        /// Reads jsonObject["RhythmSetting"], where each header maps to its column of cell texts,
        /// and turns cell i of every column into row i.
        /// </summary>
        public static (System.Collections.Generic.List<RhythmSetting>, System.Collections.Generic.Dictionary<string, RhythmSetting>) CommonLoad(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>> jsonObject, bool forceReload) {
            System.Collections.Generic.Dictionary<string, RhythmSetting> response = new System.Collections.Generic.Dictionary<string, RhythmSetting>();
            System.Collections.Generic.List<RhythmSetting> responseList = new System.Collections.Generic.List<RhythmSetting>();
            GoogleSheet.Type.TypeMap.Init();
            System.Reflection.FieldInfo[] fields = typeof(RhythmSetting).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            System.Collections.Generic.List<(string, string, string)> dbFieldNameList = new System.Collections.Generic.List<(string, string, string)>();
            System.Collections.Generic.List<System.Collections.Generic.List<string>> values = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
            foreach (string colName in jsonObject["RhythmSetting"].Keys) {
                // Spaces are stripped before the split, so 'judgeTime : double' yields the name
                // 'judgeTime' and the type 'double'. A header lacking ':' throws on nameParts[1].
                string[] nameParts = colName.Replace(" ", "").Split(':');
                string name = nameParts[0];
                string dbName = nameParts[1];
                dbFieldNameList.Add((colName, name, dbName));
                System.Collections.Generic.List<string> dataList = jsonObject["RhythmSetting"][colName];
                values.Add(dataList);
            }
            if ((values.Count == 0)) {
                return (responseList, response);
            }
            // Row count is taken from the first column, so shorter columns throw when a row index
            // goes past their last cell.
            int totalContentCount = values[0].Count;
            for (
            int i = 0; (i < totalContentCount); i = (i + 1)) {
                RhythmSetting data = new RhythmSetting();
                // Assignment is positional: column j sets fields[j], so the sheet's columns must
                // appear in the order that reflection lists the public instance fields.
                for (
                int j = 0; (j < dbFieldNameList.Count); j = (j + 1)) {
                    try {
                        // An unknown type text throws here and sends the cell to the enum path in
                        // the catch.
                        System.Type type = GoogleSheet.Type.TypeMap.StrMap[dbFieldNameList[j].Item3];
                        string str = dbFieldNameList[j].Item3;
                        if (((str.StartsWith(" < ") && (str.Substring(1, 4) == "Enum")) && str.EndsWith(">"))) {
                            UnityEngine.Debug.Log("It\'s Enum");
                        }
                        object value = GoogleSheet.Type.TypeMap.Map[type].Read(values[j][i]);
                        fields[j].SetValue(data, value);
                    }
                    catch (System.Exception e) {
                        // A failed value parse abandons the whole table and returns (null, null),
                        // leaving the cache untouched.
                        if ((e is UGSValueParseException)) {
                            UnityEngine.Debug.LogError("<color=red> UGS Value Parse Failed! </color>");
                            UnityEngine.Debug.LogError(e);
                            return (null, null);
                        }
                        // For every other exception the header type is taken as 'Enum<X>';
                        // stripping 'Enum<' and '>' gives 'X', whose EnumMap reader parses the
                        // cell. A failure here escapes the catch.
                        string typeName = dbFieldNameList[j].Item3;
                        typeName = typeName.Replace("Enum<", "");
                        typeName = typeName.Replace(">", "");
                        object value = GoogleSheet.Type.TypeMap.EnumMap[typeName].Read(values[j][i]);
                        fields[j].SetValue(data, value);
                    }
                }
                responseList.Add(data);
                response.Add(data.judgeType, data);
            }
            // The cache is replaced only on first load or when forced; otherwise the rows go back
            // to the caller alone.
            if ((!isLoaded || forceReload)) {
                RhythmSettingList = responseList;
                RhythmSettingMap = response;
                isLoaded = true;
            }
            return (responseList, response);
        }

        /// <summary>
        /// Turns each public field into text through TypeMap, with enum fields found by type name
        /// in EnumMap, in reflected field order. The request runs without waiting: the first entry
        /// is sent separately beside the full row, and the result comes to onWriteCallback.
        /// </summary>
        public static void Write(RhythmSetting data, System.Action<GoogleSheet.Protocol.v2.Res.WriteObjectResult> onWriteCallback=null) {
            GoogleSheet.Type.TypeMap.Init();
            System.Reflection.FieldInfo[] fields = typeof(RhythmSetting).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            string[] contents = new string[fields.Length];
            for (
            int i = 0; (i < fields.Length); i = (i + 1)) {
                System.Type fieldType = fields[i].FieldType;
                string valueText = null;
                if (fieldType.IsEnum) {
                    valueText = GoogleSheet.Type.TypeMap.EnumMap[fieldType.Name].Write(fields[i].GetValue(data));
                }
                else {
                    valueText = GoogleSheet.Type.TypeMap.Map[fieldType].Write(fields[i].GetValue(data));
                }
                contents[i] = valueText;
            }
            UGS.UnityPlayerWebRequest.Instance.WriteObject(new GoogleSheet.Protocol.v2.Req.WriteObjectReqModel(spreadSheetID, sheetID, contents[0], contents), OnError, onWriteCallback);
        }

        /// <summary>
        /// Handles failures of the read and write requests by passing them to
        /// UGS.UnityGoogleSheet.OnTableError.
        /// </summary>
        public static void OnError(System.Exception e) {
            UGS.UnityGoogleSheet.OnTableError(e);
        }
    }
}
