/*
 * Builds MinigameData rows from a sheet and caches them in a static list and in a dictionary keyed
 * by index. Load parses a stored JSON copy read through the file reader, and LoadFromGoogle parses
 * the live sheet inside a web callback. Both pass the column map to CommonLoad, which reads each
 * cell with GoogleSheet.Type.TypeMap and sets the public fields by reflection. GetList and
 * GetDictionary call Load on first use, and the shared isLoaded flag decides whether a parse
 * replaces the cache. Write sends one object's fields back as a row.
 */
namespace MinigameDB_Sheet {
    using GoogleSheet.Attribute;
    
    
    [TableStructAttribute()]
    public class MinigameData: GoogleSheet.ITable {
        /// <summary>
        /// Key of MinigameDataMap. A repeated index makes Dictionary.Add in CommonLoad throw
        /// outside the per-cell try, which ends the load.
        /// </summary>
        public int index;

        public string grade;

        public float weight;

        /// <summary>
        /// While this is false, GetList and GetDictionary call Load, and CommonLoad replaces the
        /// cache.
        /// </summary>
        private static bool isLoaded = false;

        private static string spreadSheetID = "MINIGAME_SPREADSHEET_ID";

        private static string sheetID = "0";

        private static UGS.IO.UnityFileReader reader = new UGS.IO.UnityFileReader();

        public delegate void OnLoadedFromGoogleSheets(System.Collections.Generic.List<MinigameData> loadedList, System.Collections.Generic.Dictionary<int, MinigameData> loadedDictionary);

        /// <summary>
        /// A reload assigns new collections instead of clearing these, so references taken earlier
        /// keep the old rows.
        /// </summary>
        public static System.Collections.Generic.Dictionary<int, MinigameData> MinigameDataMap = new System.Collections.Generic.Dictionary<int, MinigameData>();

        public static System.Collections.Generic.List<MinigameData> MinigameDataList = new System.Collections.Generic.List<MinigameData>();

        /// <summary>
        /// Returns the cached list. If Load found nothing to read, this is the initial empty list
        /// and the next call tries again.
        /// </summary>
        public static System.Collections.Generic.List<MinigameData> GetList() {
            if (!isLoaded) {
                Load();
            }
            return MinigameDataList;
        }

        public static System.Collections.Generic.Dictionary<int, MinigameData> GetDictionary() {
            if (!isLoaded) {
                Load();
            }
            return MinigameDataMap;
        }

        /// <summary>
        /// Once loaded, does nothing unless forceReload is set. A null read, or a parse failure
        /// that makes CommonLoad return null, leaves the cache as it was.
        /// </summary>
        public static void Load(bool forceReload=false) {
            if ((isLoaded && (forceReload == false))) {
                return;
            }
            string jsonStr = reader.ReadData("MinigameDB_Sheet");
            if ((jsonStr != null)) {
                GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult sheet = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult>(jsonStr);
                if ((CommonLoad(sheet.jsonObject, forceReload).Item1 == null)) {
                    return;
                }
                // Needed for a sheet with no columns. CommonLoad then returns empty collections
                // before it sets the flag, so this marks the table loaded with the empty initial
                // cache.
                if ((isLoaded == false)) {
                    isLoaded = true;
                }
            }
        }

        /// <summary>
        /// Results arrive in the callback, not on return. If a cache exists and updateCurrentData
        /// is false, the callback gets the new rows while the cache keeps the old ones. On a parse
        /// failure the callback gets two nulls.
        /// </summary>
        public static void LoadFromGoogle(System.Action<System.Collections.Generic.List<MinigameData>, System.Collections.Generic.Dictionary<int, MinigameData>> onLoaded, bool updateCurrentData=false) {
            ((IHttpProtcol)UGS.UnityPlayerWebRequest.Instance).ReadSpreadSheet(new GoogleSheet.Protocol.v2.Req.ReadSpreadSheetReqModel(spreadSheetID), OnError, ((System.Action<GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult>)((GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult data) => {
                        (System.Collections.Generic.List<MinigameData>, System.Collections.Generic.Dictionary<int, MinigameData>) result = CommonLoad(data.jsonObject, updateCurrentData);
                        onLoaded?.Invoke(result.Item1, result.Item2);
                    })));
        }

        public static (System.Collections.Generic.List<MinigameData>, System.Collections.Generic.Dictionary<int, MinigameData>) CommonLoad(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>> jsonObject, bool forceReload) {
            System.Collections.Generic.Dictionary<int, MinigameData> response = new System.Collections.Generic.Dictionary<int, MinigameData>();
            System.Collections.Generic.List<MinigameData> responseList = new System.Collections.Generic.List<MinigameData>();
            GoogleSheet.Type.TypeMap.Init();
            System.Reflection.FieldInfo[] fields = typeof(MinigameData).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            System.Collections.Generic.List<(string, string, string)> dbFieldNameList = new System.Collections.Generic.List<(string, string, string)>();
            System.Collections.Generic.List<System.Collections.Generic.List<string>> values = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
            // Headers have the form 'name : type'. Removing spaces first turns 'index : int' into
            // the name 'index' and the type 'int'. A header without ':' throws on nameParts[1].
            foreach (string colName in jsonObject["MinigameData"].Keys) {
                string[] nameParts = colName.Replace(" ", "").Split(':');
                string name = nameParts[0];
                string dbName = nameParts[1];
                dbFieldNameList.Add((colName, name, dbName));
                System.Collections.Generic.List<string> dataList = jsonObject["MinigameData"][colName];
                values.Add(dataList);
            }
            if ((values.Count == 0)) {
                return (responseList, response);
            }
            // The first column sets the row count, so every other column needs at least that many
            // cells.
            int totalContentCount = values[0].Count;
            for (
            int i = 0; (i < totalContentCount); i = (i + 1)) {
                MinigameData data = new MinigameData();
                // Column j fills fields[j], so the sheet's columns must come in the order that
                // reflection returns the public instance fields.
                for (
                int j = 0; (j < dbFieldNameList.Count); j = (j + 1)) {
                    try {
                        System.Type type = GoogleSheet.Type.TypeMap.StrMap[dbFieldNameList[j].Item3];
                        string str = dbFieldNameList[j].Item3;
                        if (((str.StartsWith(" < ") && (str.Substring(1, 4) == "Enum")) && str.EndsWith(">"))) {
                            UnityEngine.Debug.Log("It\'s Enum");
                        }
                        object value = GoogleSheet.Type.TypeMap.Map[type].Read(values[j][i]);
                        fields[j].SetValue(data, value);
                    }
                    catch (System.Exception e) {
                        // A cell that fails to parse stops the whole load with (null, null), so no
                        // partial table reaches the cache or the caller.
                        if ((e is UGSValueParseException)) {
                            UnityEngine.Debug.LogError("<color=red> UGS Value Parse Failed! </color>");
                            UnityEngine.Debug.LogError(e);
                            return (null, null);
                        }
                        // Any other failure, such as a type text missing from StrMap, is treated
                        // as an enum column: 'Enum<X>' becomes 'X', and EnumMap parses the cell.
                        string typeName = dbFieldNameList[j].Item3;
                        typeName = typeName.Replace("Enum<", "");
                        typeName = typeName.Replace(">", "");
                        object value = GoogleSheet.Type.TypeMap.EnumMap[typeName].Read(values[j][i]);
                        fields[j].SetValue(data, value);
                    }
                }
                responseList.Add(data);
                response.Add(data.index, data);
            }
            // When neither condition holds, the fresh rows go only to the caller.
            if ((!isLoaded || forceReload)) {
                MinigameDataList = responseList;
                MinigameDataMap = response;
                isLoaded = true;
            }
            return (responseList, response);
        }

        /// <summary>
        /// Converts each public field to text with the matching TypeMap writer, with enum fields
        /// looked up by type name in EnumMap, and sends the row without waiting. The first field's
        /// text is also passed on its own beside the full row.
        /// </summary>
        public static void Write(MinigameData data, System.Action<GoogleSheet.Protocol.v2.Res.WriteObjectResult> onWriteCallback=null) {
            GoogleSheet.Type.TypeMap.Init();
            System.Reflection.FieldInfo[] fields = typeof(MinigameData).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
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

        public static void OnError(System.Exception e) {
            UGS.UnityGoogleSheet.OnTableError(e);
        }
    }
}
