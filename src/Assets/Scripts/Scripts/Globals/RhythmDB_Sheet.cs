namespace RhythmDB_Sheet
{
    /// <summary>
    /// One row of the RhythmGradeSetting sheet. CommonLoad fills the public fields by column
    /// position, so their declared order must match the sheet's column order.
    /// </summary>
    [GoogleSheet.Attribute.TableStructAttribute]
      public class RhythmGradeSetting : GoogleSheet.ITable
       {
        public string grade;
        public int perfectMin;
        public int perfectMax;
        public float rewardProb;
         static bool isLoaded = false;
         static readonly string spreadSheetID = "YOUR_RHYTHM_SPREADSHEET_ID";
         /// <summary>
         /// Only Write uses this sheet id. Reads fetch the whole spreadsheet and pick this sheet
         /// out by class name.
         /// </summary>
         static readonly string sheetID = "291390819";
         static readonly UGS.IO.UnityFileReader reader = new UGS.IO.UnityFileReader();
         
         /// <summary>
         /// Returns the shared static list itself, not a copy. A forced reload swaps in a new list,
         /// so anyone holding the old one keeps the old rows.
         /// </summary>
         public static System.Collections.Generic.List<RhythmGradeSetting> GetList()
         {
             if (!isLoaded)
             {
                 Load();
             }
             return RhythmGradeSettingList;
         }
         public static System.Collections.Generic.Dictionary<string, RhythmGradeSetting> GetDictionary()
         {
             if (!isLoaded)
             {
                 Load();
             }
             return RhythmGradeSettingMap;
         }
        
        // RhythmGradeSettingMap은 적절한 키를 가진 RhythmGradeSetting 객체 사전임
        public static System.Collections.Generic.Dictionary<string, RhythmGradeSetting> RhythmGradeSettingMap = new System.Collections.Generic.Dictionary<string, RhythmGradeSetting>();
        // RhythmGradeSettingMap의 리스트 반환
        public static System.Collections.Generic.List<RhythmGradeSetting> RhythmGradeSettingList = new System.Collections.Generic.List<RhythmGradeSetting>();
        
        /// <summary>
        /// Reads the local "RhythmDB_Sheet" file, which RhythmRewardSetting reads too. If the file
        /// is missing or a value fails to parse, isLoaded stays false, so the next GetList or
        /// GetDictionary call tries again.
        /// </summary>
        public static void Load( bool forceReload = false)
        {
            // 이미 로드 되어 있지 않은 경우 진행(또는 강제 리로드 일때 진행)
            if (isLoaded && !forceReload) { return; }

            string jsonData = reader.ReadData("RhythmDB_Sheet");
            if (jsonData == null) { return; }

             var bufReadData = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult>(jsonData);
             // A null list means a value failed to parse. The stored list and map are left as they
             // were.
             if (CommonLoad(bufReadData.jsonObject, forceReload).Item1 == null) { return; }

             if(!isLoaded) { isLoaded = true; }
         }


         // ex) Item.LoadFromGoogle((List<Item> loadedList, Dictionary<int, Item> loadedDictionary) =>);
         public static void LoadFromGoogle(System.Action<System.Collections.Generic.List<RhythmGradeSetting>, System.Collections.Generic.Dictionary<string, RhythmGradeSetting>> onLoaded, bool updateCurrentData = false)
         {
             var bufWebRequest  = UGS.UnityPlayerWebRequest.Instance;
             var bufReqModel = new GoogleSheet.Protocol.v2.Req.ReadSpreadSheetReqModel(spreadSheetID);
             // This call is asynchronous. onLoaded runs only once the response arrives, and
             // request errors go to OnError, so onLoaded is not called for them.
             bufWebRequest.ReadSpreadSheet(bufReqModel,
                                           (System.Exception e) => OnError(e), 
                                           (GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult data) => 
                                           {
                                               // If updateCurrentData is false and data is already
                                               // loaded, the fetched rows reach only the callback
                                               // and the stored data stays as it was.
                                               var result = CommonLoad(data.jsonObject, updateCurrentData);
                                               onLoaded?.Invoke(result.Item1, result.Item2);
                                           });
         }

         /// <summary>
         /// The data is column-major: each header "name:type" maps to a list of cell strings, one
         /// per row. A value parse failure returns (null, null). An empty sheet returns empty
         /// collections and leaves the stored ones alone.
         /// </summary>
         public static (System.Collections.Generic.List <RhythmGradeSetting>, System.Collections.Generic.Dictionary<string, RhythmGradeSetting>) CommonLoad(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>> jsonObject, bool forceReload)
         {
             System.Collections.Generic.Dictionary<string , RhythmGradeSetting > loadedDictionary = new System.Collections.Generic.Dictionary<string, RhythmGradeSetting>();
             System.Collections.Generic.List<RhythmGradeSetting> loadedList = new System.Collections.Generic.List<RhythmGradeSetting>();

             GoogleSheet.Type.TypeMap.Init();

             var bufFields = typeof(RhythmGradeSetting).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

             // (full, 멤버변수 명, 타입 명) 목록
             var keyStrData = new System.Collections.Generic.List<(string, string, string)>();

             // RhythmGradeSettingMap value
             var readSheet = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();

             // Sheet 파싱
             var bufSheet = jsonObject["RhythmGradeSetting"];
             foreach (var keyStr in bufSheet.Keys)
             {
                  // Spaces are stripped before the split, so "perfect Min : int" gives
                  // ("perfectMin", "int"). A header with no ':' throws here.
                  var bufKeyStrSplit = keyStr.Replace(" ", "").Split(':');
                 var bufKeyStr = (bufKeyStrSplit[0], bufKeyStrSplit[1]);

                 keyStrData.Add((keyStr, bufKeyStr.Item1, bufKeyStr.Item2)); // (full, 멤버변수 명, 타입 명)

                 var bufDataList = bufSheet[keyStr];
                 readSheet.Add(bufDataList);
             }

             if (readSheet.Count <= 0) { return (loadedList, loadedDictionary); }

             // The row count comes from the first column, so every other column needs at least
             // this many cells.
             var bufDataCount = readSheet[0].Count;
             for (var lineIdx = 0; lineIdx < bufDataCount; ++lineIdx)
             {
                 var bufInstance = new RhythmGradeSetting();

                 // 하나의 행에서의 열 갯수
                 for (var j = 0; j < keyStrData.Count; ++j)
                 {
                     try
                     {
                        // The type lookup uses the header's type text. An unknown type throws and
                        // drops into the enum path in the catch.
                        var bufType = GoogleSheet.Type.TypeMap.StrMap[keyStrData[j].Item3];

                        var dataType = keyStrData[j].Item3;

                        // Check if dataType matches the Enum<X> pattern
                        if (dataType.StartsWith(" < ") && dataType.Substring(1, 4) == "Enum" && dataType.EndsWith(">"))
                        {
                            UnityEngine.Debug.Log("It's Enum");
                        }
                        var bufValue = GoogleSheet.Type.TypeMap.Map[bufType].Read(readSheet[j][lineIdx]);
                        // Column j goes into field j. Reordering either the fields or the sheet
                        // columns puts values in the wrong fields.
                        bufFields[j].SetValue(bufInstance, bufValue);
                     }
                     catch (System.Exception e)
                     {
                        // Only a value parse failure aborts the whole load. In that case nothing
                        // is stored and the caller gets (null, null).
                        if (e is UGSValueParseException)
                        {
                             UnityEngine.Debug.LogError($"<color=red> UGS Value Parse Failed! </color>");
                             UnityEngine.Debug.LogError(e);
                             return (null, null);
                        }
                        // Any other failure is treated as an enum column: "Enum<X>" is cut down to
                        // "X" and read through the enum map.
                        var enumName = keyStrData[j].Item3;
                        enumName = enumName.Replace("Enum<", ""); // Remove "Enum<" from the string
                        enumName = enumName.Replace(">", ""); // Remove ">" from the string

                        var bufValue = GoogleSheet.Type.TypeMap.EnumMap[enumName].Read(readSheet[j][lineIdx]);
                        bufFields[j].SetValue(bufInstance, bufValue);
                     }
                 }
                 loadedList.Add(bufInstance);
                // grade is the dictionary key. A repeated grade throws from Dictionary.Add outside
                // the try, which ends the load with nothing stored.
                loadedDictionary.Add(bufInstance.grade, bufInstance);
             }

             // 신규 로드 or 데이터 강제 업데이트 
             if (!isLoaded | forceReload)
             {
                // The stored data is replaced only on the first load or when a reload is forced.
                // Otherwise the new rows go back to the caller only.
                RhythmGradeSettingList = loadedList;
                RhythmGradeSettingMap = loadedDictionary;
                 isLoaded = true;
             }
             return (loadedList, loadedDictionary);
         }

         /// <summary>
         /// Turns every public field, in declaration order, into a string and sends them as one
         /// row.
         /// </summary>
         public static void Write(RhythmGradeSetting data, System.Action<GoogleSheet.Protocol.v2.Res.WriteObjectResult> onWriteCallback = null)
         {
             GoogleSheet.Type.TypeMap.Init();
             var bufFieldInfos = typeof(RhythmGradeSetting).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
             var writeDatas = new string[bufFieldInfos.Length];
             for (int i = 0; i < bufFieldInfos.Length; i++)
             {
                 var bufFieldType = bufFieldInfos[i].FieldType;
                 string str = null;

                 // Enum fields are looked up by the bare type name, the same "X" that loading cuts
                 // out of "Enum<X>".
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

             // writeDatas[0] is passed on its own beside the full row, so the first declared
             // field, grade, supplies that value.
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
        public delegate void OnLoadedFromGoogleSheets(System.Collections.Generic.List<RhythmGradeSetting> loadedList, System.Collections.Generic.Dictionary<string, RhythmGradeSetting> loadedDictionary);
        public static void OnError(System.Exception e)
        {
            // Routes every table error to the shared UGS handler.
            UGS.UnityGoogleSheet.OnTableError(e);
        }
    }
}
namespace RhythmDB_Sheet
{
    /// <summary>
    /// One row of the RhythmRewardSetting sheet. Fields are filled by column position, so their
    /// declared order must follow the sheet's columns.
    /// </summary>
    [GoogleSheet.Attribute.TableStructAttribute]
      public class RhythmRewardSetting : GoogleSheet.ITable
       {
        public int scoreMin;
        public int scoreMax;
        public int flowerMin;
        public int flowerMax;
         static bool isLoaded = false;
         static readonly string spreadSheetID = "YOUR_RHYTHM_SPREADSHEET_ID";
         /// <summary>
         /// Only Write uses this id. Loading selects the sheet by class name inside the whole
         /// spreadsheet.
         /// </summary>
         static readonly string sheetID = "120400903";
         static readonly UGS.IO.UnityFileReader reader = new UGS.IO.UnityFileReader();
         
         /// <summary>
         /// Gives out the stored list by reference. A forced reload replaces the reference and does
         /// not update the old list.
         /// </summary>
         public static System.Collections.Generic.List<RhythmRewardSetting> GetList()
         {
             if (!isLoaded)
             {
                 Load();
             }
             return RhythmRewardSettingList;
         }
         public static System.Collections.Generic.Dictionary<int, RhythmRewardSetting> GetDictionary()
         {
             if (!isLoaded)
             {
                 Load();
             }
             return RhythmRewardSettingMap;
         }
        
        // RhythmRewardSettingMap은 적절한 키를 가진 RhythmRewardSetting 객체 사전임
        public static System.Collections.Generic.Dictionary<int, RhythmRewardSetting> RhythmRewardSettingMap = new System.Collections.Generic.Dictionary<int, RhythmRewardSetting>();
        // RhythmRewardSettingMap의 리스트 반환
        public static System.Collections.Generic.List<RhythmRewardSetting> RhythmRewardSettingList = new System.Collections.Generic.List<RhythmRewardSetting>();
        
        /// <summary>
        /// Uses the same "RhythmDB_Sheet" file as RhythmGradeSetting, and each class takes its own
        /// sheet from that JSON. A missing file leaves isLoaded false, so later getters retry.
        /// </summary>
        public static void Load( bool forceReload = false)
        {
            // 이미 로드 되어 있지 않은 경우 진행(또는 강제 리로드 일때 진행)
            if (isLoaded && !forceReload) { return; }

            string jsonData = reader.ReadData("RhythmDB_Sheet");
            if (jsonData == null) { return; }

             var bufReadData = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult>(jsonData);
             // Null here means a parse failure. The previous data stays in place.
             if (CommonLoad(bufReadData.jsonObject, forceReload).Item1 == null) { return; }

             if(!isLoaded) { isLoaded = true; }
         }


         // ex) Item.LoadFromGoogle((List<Item> loadedList, Dictionary<int, Item> loadedDictionary) =>);
         public static void LoadFromGoogle(System.Action<System.Collections.Generic.List<RhythmRewardSetting>, System.Collections.Generic.Dictionary<int, RhythmRewardSetting>> onLoaded, bool updateCurrentData = false)
         {
             var bufWebRequest  = UGS.UnityPlayerWebRequest.Instance;
             var bufReqModel = new GoogleSheet.Protocol.v2.Req.ReadSpreadSheetReqModel(spreadSheetID);
             bufWebRequest.ReadSpreadSheet(bufReqModel,
                                           (System.Exception e) => OnError(e), 
                                           (GoogleSheet.Protocol.v2.Res.ReadSpreadSheetResult data) => 
                                           {
                                               // The stored data changes only when
                                               // updateCurrentData is true or nothing was loaded
                                               // yet. The callback always gets the fetched rows, or
                                               // nulls on a parse failure.
                                               var result = CommonLoad(data.jsonObject, updateCurrentData);
                                               onLoaded?.Invoke(result.Item1, result.Item2);
                                           });
         }

         /// <summary>
         /// Every header must have the form "name:type", and each maps to a column of cell strings
         /// indexed by row. Returns (null, null) on a value parse failure.
         /// </summary>
         public static (System.Collections.Generic.List <RhythmRewardSetting>, System.Collections.Generic.Dictionary<int, RhythmRewardSetting>) CommonLoad(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>> jsonObject, bool forceReload)
         {
             System.Collections.Generic.Dictionary<int , RhythmRewardSetting > loadedDictionary = new System.Collections.Generic.Dictionary<int, RhythmRewardSetting>();
             System.Collections.Generic.List<RhythmRewardSetting> loadedList = new System.Collections.Generic.List<RhythmRewardSetting>();

             GoogleSheet.Type.TypeMap.Init();

             var bufFields = typeof(RhythmRewardSetting).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

             // (full, 멤버변수 명, 타입 명) 목록
             var keyStrData = new System.Collections.Generic.List<(string, string, string)>();

             // RhythmRewardSettingMap value
             var readSheet = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();

             // Sheet 파싱
             var bufSheet = jsonObject["RhythmRewardSetting"];
             foreach (var keyStr in bufSheet.Keys)
             {
                  // With spaces removed, "score Min : int" becomes ("scoreMin", "int"). Without a
                  // ':' the index below throws.
                  var bufKeyStrSplit = keyStr.Replace(" ", "").Split(':');
                 var bufKeyStr = (bufKeyStrSplit[0], bufKeyStrSplit[1]);

                 keyStrData.Add((keyStr, bufKeyStr.Item1, bufKeyStr.Item2)); // (full, 멤버변수 명, 타입 명)

                 var bufDataList = bufSheet[keyStr];
                 readSheet.Add(bufDataList);
             }

             if (readSheet.Count <= 0) { return (loadedList, loadedDictionary); }

             // The first column sets the row count. Shorter columns cannot supply every row.
             var bufDataCount = readSheet[0].Count;
             for (var lineIdx = 0; lineIdx < bufDataCount; ++lineIdx)
             {
                 var bufInstance = new RhythmRewardSetting();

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
                        // Values go into fields by index, so field j must be the field named by
                        // header j.
                        bufFields[j].SetValue(bufInstance, bufValue);
                     }
                     catch (System.Exception e)
                     {
                        // A parse failure stops the load before anything is stored.
                        if (e is UGSValueParseException)
                        {
                             UnityEngine.Debug.LogError($"<color=red> UGS Value Parse Failed! </color>");
                             UnityEngine.Debug.LogError(e);
                             return (null, null);
                        }
                        // Other exceptions are read as an "Enum<X>" column, looked up as "X".
                        var enumName = keyStrData[j].Item3;
                        enumName = enumName.Replace("Enum<", ""); // Remove "Enum<" from the string
                        enumName = enumName.Replace(">", ""); // Remove ">" from the string

                        var bufValue = GoogleSheet.Type.TypeMap.EnumMap[enumName].Read(readSheet[j][lineIdx]);
                        bufFields[j].SetValue(bufInstance, bufValue);
                     }
                 }
                 loadedList.Add(bufInstance);
                // The rows are keyed by scoreMin. Two rows with the same scoreMin make Add throw,
                // and the load stops with nothing stored.
                loadedDictionary.Add(bufInstance.scoreMin, bufInstance);
             }

             // 신규 로드 or 데이터 강제 업데이트 
             if (!isLoaded | forceReload)
             {
                // Replacement happens only on the first load or when forced.
                RhythmRewardSettingList = loadedList;
                RhythmRewardSettingMap = loadedDictionary;
                 isLoaded = true;
             }
             return (loadedList, loadedDictionary);
         }

         /// <summary>
         /// Writes all public fields in declaration order.
         /// </summary>
         public static void Write(RhythmRewardSetting data, System.Action<GoogleSheet.Protocol.v2.Res.WriteObjectResult> onWriteCallback = null)
         {
             GoogleSheet.Type.TypeMap.Init();
             var bufFieldInfos = typeof(RhythmRewardSetting).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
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

             // The first field, scoreMin, is passed as the separate value beside the row, so keep
             // it declared first.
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
        public delegate void OnLoadedFromGoogleSheets(System.Collections.Generic.List<RhythmRewardSetting> loadedList, System.Collections.Generic.Dictionary<int, RhythmRewardSetting> loadedDictionary);
        public static void OnError(System.Exception e)
        {
            UGS.UnityGoogleSheet.OnTableError(e);
        }
    }
}
