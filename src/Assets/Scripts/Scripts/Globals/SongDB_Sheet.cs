namespace SongDB_Sheet
{
    /// <summary>
    /// One row of the Yellow1 song sheet: a timing plus three int lists. Fields are filled by
    /// column index, so the field order must match the sheet's column order.
    /// </summary>
    [GoogleSheet.Attribute.TableStructAttribute]
      public class Yellow1 : GoogleSheet.ITable
       {
        public double timing;
        public System.Collections.Generic.List<int> normalNoteDuration;
        public System.Collections.Generic.List<int> hardNoteDuration;
        public System.Collections.Generic.List<int> bossNoteDuration;
         static bool isLoaded = false;
         static readonly string spreadSheetID = "YOUR_SONG_SPREADSHEET_ID";
         /// <summary>
         /// Only Write uses this id. Reads take the whole spreadsheet and select the "Yellow1"
         /// sheet.
         /// </summary>
         static readonly string sheetID = "145151573";
         static readonly UGS.IO.UnityFileReader reader = new UGS.IO.UnityFileReader();
         
         /// <summary>
         /// Returns the shared list, not a copy. A forced reload replaces it with a new list.
         /// </summary>
         public static System.Collections.Generic.List<Yellow1> GetList()
         {
             if (!isLoaded)
             {
                 Load();
             }
             return Yellow1List;
         }
         /// <summary>
         /// The keys are parsed double timings, so a lookup must use a value exactly equal to the
         /// parsed one.
         /// </summary>
         public static System.Collections.Generic.Dictionary<double, Yellow1> GetDictionary()
         {
             if (!isLoaded)
             {
                 Load();
             }
             return Yellow1Map;
         }
        
        // Yellow1Map은 적절한 키를 가진 Yellow1 객체 사전임
        public static System.Collections.Generic.Dictionary<double, Yellow1> Yellow1Map = new System.Collections.Generic.Dictionary<double, Yellow1>();
        // Yellow1Map의 리스트 반환
        public static System.Collections.Generic.List<Yellow1> Yellow1List = new System.Collections.Generic.List<Yellow1>();
        
        public static void Load( bool forceReload = false)
        {
            // 이미 로드 되어 있지 않은 경우 진행(또는 강제 리로드 일때 진행)
            if (isLoaded && !forceReload) { return; }

            // Reads the local "SongDB_Sheet" file, which Yellow2 shares. A missing file or a parse
            // failure leaves isLoaded false, so later getters retry.
            string jsonData = reader.ReadData("SongDB_Sheet");
            if (jsonData == null) { return; }

             var bufReadData = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult>(jsonData);
             // A null list means a value failed to parse, and the stored data is kept.
             if (CommonLoad(bufReadData.jsonObject, forceReload).Item1 == null) { return; }

             if(!isLoaded) { isLoaded = true; }
         }


         // ex) Item.LoadFromGoogle((List<Item> loadedList, Dictionary<int, Item> loadedDictionary) =>);
         public static void LoadFromGoogle(System.Action<System.Collections.Generic.List<Yellow1>, System.Collections.Generic.Dictionary<double, Yellow1>> onLoaded, bool updateCurrentData = false)
         {
             var bufWebRequest  = UGS.UnityPlayerWebRequest.Instance;
             var bufReqModel = new GoogleSheet.Protocol.v2.Req.ReadSpreadSheetReqModel(spreadSheetID);
             // This request is asynchronous. Errors go to OnError and skip onLoaded.
             bufWebRequest.ReadSpreadSheet(bufReqModel,
                                           (System.Exception e) => OnError(e), 
                                           (GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult data) => 
                                           {
                                               // The stored data is updated only when
                                               // updateCurrentData is true or nothing was loaded
                                               // yet.
                                               var result = CommonLoad(data.jsonObject, updateCurrentData);
                                               onLoaded?.Invoke(result.Item1, result.Item2);
                                           });
         }

         /// <summary>
         /// Turns column-major data ("name:type" header mapped to per-row cells) into rows. A parse
         /// failure gives (null, null), and an empty sheet gives empty collections without storing
         /// them.
         /// </summary>
         public static (System.Collections.Generic.List <Yellow1>, System.Collections.Generic.Dictionary<double, Yellow1>) CommonLoad(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>> jsonObject, bool forceReload)
         {
             System.Collections.Generic.Dictionary<double , Yellow1 > loadedDictionary = new System.Collections.Generic.Dictionary<double, Yellow1>();
             System.Collections.Generic.List<Yellow1> loadedList = new System.Collections.Generic.List<Yellow1>();

             GoogleSheet.Type.TypeMap.Init();

             var bufFields = typeof(Yellow1).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

             // (full, 멤버변수 명, 타입 명) 목록
             var keyStrData = new System.Collections.Generic.List<(string, string, string)>();

             // Yellow1Map value
             var readSheet = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();

             // Sheet 파싱
             var bufSheet = jsonObject["Yellow1"];
             foreach (var keyStr in bufSheet.Keys)
             {
                  // Spaces are removed first, so "timing : double" yields ("timing", "double"). A
                  // header without ':' throws.
                  var bufKeyStrSplit = keyStr.Replace(" ", "").Split(':');
                 var bufKeyStr = (bufKeyStrSplit[0], bufKeyStrSplit[1]);

                 keyStrData.Add((keyStr, bufKeyStr.Item1, bufKeyStr.Item2)); // (full, 멤버변수 명, 타입 명)

                 var bufDataList = bufSheet[keyStr];
                 readSheet.Add(bufDataList);
             }

             if (readSheet.Count <= 0) { return (loadedList, loadedDictionary); }

             // The first column fixes the row count, and the other columns need at least that many
             // cells.
             var bufDataCount = readSheet[0].Count;
             for (var lineIdx = 0; lineIdx < bufDataCount; ++lineIdx)
             {
                 var bufInstance = new Yellow1();

                 // 하나의 행에서의 열 갯수
                 for (var j = 0; j < keyStrData.Count; ++j)
                 {
                     try
                     {
                        // An unknown type text throws here and is then handled as an enum in the
                        // catch.
                        var bufType = GoogleSheet.Type.TypeMap.StrMap[keyStrData[j].Item3];

                        var dataType = keyStrData[j].Item3;

                        // Check if dataType matches the Enum<X> pattern
                        if (dataType.StartsWith(" < ") && dataType.Substring(1, 4) == "Enum" && dataType.EndsWith(">"))
                        {
                            UnityEngine.Debug.Log("It's Enum");
                        }
                        var bufValue = GoogleSheet.Type.TypeMap.Map[bufType].Read(readSheet[j][lineIdx]);
                        // Header j fills field j. Moving a column or a field misplaces values.
                        bufFields[j].SetValue(bufInstance, bufValue);
                     }
                     catch (System.Exception e)
                     {
                        // Any value parse failure abandons every row read so far.
                        if (e is UGSValueParseException)
                        {
                             UnityEngine.Debug.LogError($"<color=red> UGS Value Parse Failed! </color>");
                             UnityEngine.Debug.LogError(e);
                             return (null, null);
                        }
                        // The fallback treats the column type "Enum<X>" as enum "X".
                        var enumName = keyStrData[j].Item3;
                        enumName = enumName.Replace("Enum<", ""); // Remove "Enum<" from the string
                        enumName = enumName.Replace(">", ""); // Remove ">" from the string

                        var bufValue = GoogleSheet.Type.TypeMap.EnumMap[enumName].Read(readSheet[j][lineIdx]);
                        bufFields[j].SetValue(bufInstance, bufValue);
                     }
                 }
                 loadedList.Add(bufInstance);
                // The rows are keyed by timing. Two rows with an equal timing make Add throw, and
                // nothing is stored.
                loadedDictionary.Add(bufInstance.timing, bufInstance);
             }

             // 신규 로드 or 데이터 강제 업데이트 
             if (!isLoaded | forceReload)
             {
                // Replaced only on the first load or a forced one.
                Yellow1List = loadedList;
                Yellow1Map = loadedDictionary;
                 isLoaded = true;
             }
             return (loadedList, loadedDictionary);
         }

         public static void Write(Yellow1 data, System.Action<GoogleSheet.Protocol.v2.Res.WriteObjectResult> onWriteCallback = null)
         {
             GoogleSheet.Type.TypeMap.Init();
             var bufFieldInfos = typeof(Yellow1).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
             var writeDatas = new string[bufFieldInfos.Length];
             for (int i = 0; i < bufFieldInfos.Length; i++)
             {
                 var bufFieldType = bufFieldInfos[i].FieldType;
                 string str = null;

                 if (bufFieldType.IsEnum)
                 {
                     str = GoogleSheet.Type.TypeMap.EnumMap[bufFieldType.Name].Write(bufFieldInfos[i].GetValue(data));
                 }
                 else
                 {
                     // Non-enum fields need a writer registered for their exact field type,
                     // including the List<int> fields.
                     str = GoogleSheet.Type.TypeMap.Map[bufFieldType].Write(bufFieldInfos[i].GetValue(data));
                 }
                 writeDatas[i] = str;
             }

             // The first field, timing, is passed separately beside the row.
             var request =
             new GoogleSheet.Protocol.v2.Req.WriteObjectReqModel(
                 spreadSheetID,
                 sheetID,
                 writeDatas[0],
                 writeDatas);

             UGS.UnityPlayerWebRequest.Instance.WriteObject(
                 request,
                 (System.Exception e) => OnError(e),
                 onWriteCallback);
        }
        public delegate void OnLoadedFromGoogleSheets(System.Collections.Generic.List<Yellow1> loadedList, System.Collections.Generic.Dictionary<double, Yellow1> loadedDictionary);
        public static void OnError(System.Exception e)
        {
            UGS.UnityGoogleSheet.OnTableError(e);
        }
    }
}
namespace SongDB_Sheet
{
    /// <summary>
    /// One row of the Yellow2 song sheet. Its columns must follow the field order, because values
    /// are assigned by index.
    /// </summary>
    [GoogleSheet.Attribute.TableStructAttribute]
      public class Yellow2 : GoogleSheet.ITable
       {
        public double timing;
        public System.Collections.Generic.List<int> normalNoteDuration;
        public System.Collections.Generic.List<int> hardNoteDuration;
        public System.Collections.Generic.List<int> bossNoteDuration;
         static bool isLoaded = false;
         static readonly string spreadSheetID = "YOUR_SONG_SPREADSHEET_ID";
         /// <summary>
         /// Only Write uses this id. Loading picks "Yellow2" out of the whole spreadsheet.
         /// </summary>
         static readonly string sheetID = "584374437";
         static readonly UGS.IO.UnityFileReader reader = new UGS.IO.UnityFileReader();
         
         /// <summary>
         /// Hands out the stored list itself, so later reloads do not update a list already taken.
         /// </summary>
         public static System.Collections.Generic.List<Yellow2> GetList()
         {
             if (!isLoaded)
             {
                 Load();
             }
             return Yellow2List;
         }
         /// <summary>
         /// The keys are double timings and are matched by exact equality.
         /// </summary>
         public static System.Collections.Generic.Dictionary<double, Yellow2> GetDictionary()
         {
             if (!isLoaded)
             {
                 Load();
             }
             return Yellow2Map;
         }
        
        // Yellow2Map은 적절한 키를 가진 Yellow2 객체 사전임
        public static System.Collections.Generic.Dictionary<double, Yellow2> Yellow2Map = new System.Collections.Generic.Dictionary<double, Yellow2>();
        // Yellow2Map의 리스트 반환
        public static System.Collections.Generic.List<Yellow2> Yellow2List = new System.Collections.Generic.List<Yellow2>();
        
        public static void Load( bool forceReload = false)
        {
            // 이미 로드 되어 있지 않은 경우 진행(또는 강제 리로드 일때 진행)
            if (isLoaded && !forceReload) { return; }

            // Shares the "SongDB_Sheet" file with Yellow1. If the file is missing, isLoaded stays
            // false.
            string jsonData = reader.ReadData("SongDB_Sheet");
            if (jsonData == null) { return; }

             var bufReadData = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult>(jsonData);
             // Null signals a parse failure, and the current data is not changed.
             if (CommonLoad(bufReadData.jsonObject, forceReload).Item1 == null) { return; }

             if(!isLoaded) { isLoaded = true; }
         }


         // ex) Item.LoadFromGoogle((List<Item> loadedList, Dictionary<int, Item> loadedDictionary) =>);
         public static void LoadFromGoogle(System.Action<System.Collections.Generic.List<Yellow2>, System.Collections.Generic.Dictionary<double, Yellow2>> onLoaded, bool updateCurrentData = false)
         {
             var bufWebRequest  = UGS.UnityPlayerWebRequest.Instance;
             var bufReqModel = new GoogleSheet.Protocol.v2.Req.ReadSpreadSheetReqModel(spreadSheetID);
             bufWebRequest.ReadSpreadSheet(bufReqModel,
                                           (System.Exception e) => OnError(e), 
                                           (GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult data) => 
                                           {
                                               // The fetched rows replace the stored ones only if
                                               // updateCurrentData is true or nothing is loaded.
                                               var result = CommonLoad(data.jsonObject, updateCurrentData);
                                               onLoaded?.Invoke(result.Item1, result.Item2);
                                           });
         }

         public static (System.Collections.Generic.List <Yellow2>, System.Collections.Generic.Dictionary<double, Yellow2>) CommonLoad(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>> jsonObject, bool forceReload)
         {
             System.Collections.Generic.Dictionary<double , Yellow2 > loadedDictionary = new System.Collections.Generic.Dictionary<double, Yellow2>();
             System.Collections.Generic.List<Yellow2> loadedList = new System.Collections.Generic.List<Yellow2>();

             GoogleSheet.Type.TypeMap.Init();

             var bufFields = typeof(Yellow2).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

             // (full, 멤버변수 명, 타입 명) 목록
             var keyStrData = new System.Collections.Generic.List<(string, string, string)>();

             // Yellow2Map value
             var readSheet = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();

             // Sheet 파싱
             var bufSheet = jsonObject["Yellow2"];
             foreach (var keyStr in bufSheet.Keys)
             {
                  // For example, "hard Note Duration : X" becomes ("hardNoteDuration", "X"). A
                  // missing ':' throws.
                  var bufKeyStrSplit = keyStr.Replace(" ", "").Split(':');
                 var bufKeyStr = (bufKeyStrSplit[0], bufKeyStrSplit[1]);

                 keyStrData.Add((keyStr, bufKeyStr.Item1, bufKeyStr.Item2)); // (full, 멤버변수 명, 타입 명)

                 var bufDataList = bufSheet[keyStr];
                 readSheet.Add(bufDataList);
             }

             if (readSheet.Count <= 0) { return (loadedList, loadedDictionary); }

             // Row count is taken from the first column only.
             var bufDataCount = readSheet[0].Count;
             for (var lineIdx = 0; lineIdx < bufDataCount; ++lineIdx)
             {
                 var bufInstance = new Yellow2();

                 // 하나의 행에서의 열 갯수
                 for (var j = 0; j < keyStrData.Count; ++j)
                 {
                     try
                     {
                        var bufType = GoogleSheet.Type.TypeMap.StrMap[keyStrData[j].Item3];

                        var dataType = keyStrData[j].Item3;

                        // Check if dataType matches the Enum<X> pattern
                        if (dataType.StartsWith(" < ") && dataType.Substring(1, 4) == "Enum" && dataType.EndsWith(">"))
                        {
                            UnityEngine.Debug.Log("It's Enum");
                        }
                        var bufValue = GoogleSheet.Type.TypeMap.Map[bufType].Read(readSheet[j][lineIdx]);
                        // Column and field are paired by index j.
                        bufFields[j].SetValue(bufInstance, bufValue);
                     }
                     catch (System.Exception e)
                     {
                        // A parse failure returns (null, null) and stores nothing.
                        if (e is UGSValueParseException)
                        {
                             UnityEngine.Debug.LogError($"<color=red> UGS Value Parse Failed! </color>");
                             UnityEngine.Debug.LogError(e);
                             return (null, null);
                        }
                        // Other failures take the enum path, turning "Enum<X>" into "X".
                        var enumName = keyStrData[j].Item3;
                        enumName = enumName.Replace("Enum<", ""); // Remove "Enum<" from the string
                        enumName = enumName.Replace(">", ""); // Remove ">" from the string

                        var bufValue = GoogleSheet.Type.TypeMap.EnumMap[enumName].Read(readSheet[j][lineIdx]);
                        bufFields[j].SetValue(bufInstance, bufValue);
                     }
                 }
                 loadedList.Add(bufInstance);
                // timing is the key, so equal timings in two rows throw and stop the load.
                loadedDictionary.Add(bufInstance.timing, bufInstance);
             }

             // 신규 로드 or 데이터 강제 업데이트 
             if (!isLoaded | forceReload)
             {
                // Swapped in only on the first load or a forced reload.
                Yellow2List = loadedList;
                Yellow2Map = loadedDictionary;
                 isLoaded = true;
             }
             return (loadedList, loadedDictionary);
         }

         public static void Write(Yellow2 data, System.Action<GoogleSheet.Protocol.v2.Res.WriteObjectResult> onWriteCallback = null)
         {
             GoogleSheet.Type.TypeMap.Init();
             var bufFieldInfos = typeof(Yellow2).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
             var writeDatas = new string[bufFieldInfos.Length];
             for (int i = 0; i < bufFieldInfos.Length; i++)
             {
                 var bufFieldType = bufFieldInfos[i].FieldType;
                 string str = null;

                 if (bufFieldType.IsEnum)
                 {
                     str = GoogleSheet.Type.TypeMap.EnumMap[bufFieldType.Name].Write(bufFieldInfos[i].GetValue(data));
                 }
                 else
                 {
                     str = GoogleSheet.Type.TypeMap.Map[bufFieldType].Write(bufFieldInfos[i].GetValue(data));
                 }
                 writeDatas[i] = str;
             }

             // writeDatas[0], the timing, is sent separately beside the full row.
             var request =
             new GoogleSheet.Protocol.v2.Req.WriteObjectReqModel(
                 spreadSheetID,
                 sheetID,
                 writeDatas[0],
                 writeDatas);

             UGS.UnityPlayerWebRequest.Instance.WriteObject(
                 request,
                 (System.Exception e) => OnError(e),
                 onWriteCallback);
        }
        public delegate void OnLoadedFromGoogleSheets(System.Collections.Generic.List<Yellow2> loadedList, System.Collections.Generic.Dictionary<double, Yellow2> loadedDictionary);
        public static void OnError(System.Exception e)
        {
            UGS.UnityGoogleSheet.OnTableError(e);
        }
    }
}
