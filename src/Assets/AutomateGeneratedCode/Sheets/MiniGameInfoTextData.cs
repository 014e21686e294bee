/*
 * Loads the MiniGameInfoTextData worksheet into typed rows, each with an index, a Korean name and
 * info text and content in four more languages. The rows are kept in a static list and a static
 * dictionary keyed by index. Data arrives through Load from a saved copy of the text spreadsheet,
 * called lazily by the getters, or through LoadFromGoogle from a live read. Either way CommonLoad
 * parses the sheet and may publish the result, and Write serializes one instance back into a sheet
 * row.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using GoogleSheet;
using GoogleSheet.Attribute;
using GoogleSheet.Protocol.v2.Req;
using GoogleSheet.Protocol.v2.Res;
using GoogleSheet.Type;
using UGS;
using UGS.IO;
using UnityEngine;


// =============================================================
// 주의: 이 파일은 프로그램에 의해서 자동 생성되었습니다.
//      수정하면, 스크립트(ExportClassMap.cs) 실행 시 덮어씌워 질 수 있습니다.
// =============================================================
namespace TextDB_Sheet
{
	[TableStruct]
	public class MiniGameInfoTextData : ITable
	{
		/// <summary>
		/// Key of the dictionary, and the first value Write sends, since it is the first declared
		/// field.
		/// </summary>
		public int index;
		public string nameKO;
		public string infoKO;
		public string contentEN;
		public string contentJA;
		public string contentZHCN;
		/// <summary>
		/// Seven fields here, so the sheet needs seven columns in this same order; cells are
		/// assigned by column position, not by header name.
		/// </summary>
		public string contentZHTW;
		
		public static List<MiniGameInfoTextData> GetList()
		{
			if (!isLoaded)
			{
				Load();
			}

			return MiniGameInfoTextDataList;
		}

		public static Dictionary<System.Int32, MiniGameInfoTextData> GetDictionary()
		{
			if (!isLoaded)
			{
				Load();
			}

			return MiniGameInfoTextDataMap;
		}

		private static bool isLoaded = false;
		private static string spreadSheetID = "TEXT_DB_SPREADSHEET_ID";
		private static string sheetID = "822601680";
		private static UnityFileReader reader = new UnityFileReader();
		
		

		/// <summary>
		/// forceReload makes the saved copy be parsed again and replace the published collections
		/// even when already loaded.
		/// </summary>
		public static void Load(bool forceReload = false)
		{
			if (isLoaded && !forceReload)
			{
				return; // If data is already loaded and not forced to reload, return
			}

			// Null when nothing has been saved under this key; then nothing is loaded and isLoaded
			// stays false.
			string savedData = reader.ReadData("TextDB_Sheet");
			if (savedData != null)
			{
				var data = JsonConvert.DeserializeObject<ReadSpreadSheetResult>(savedData);
				if (CommonLoad(data.jsonObject, forceReload).Item1 == null)
					return;
				if (!isLoaded)
				{
					isLoaded = true;
				}
			}
		}

		public delegate void OnLoadedFromGoogleSheets(List<MiniGameInfoTextData> loadedList, Dictionary<System.Int32, MiniGameInfoTextData> loadedDictionary);

		public static void LoadFromGoogle(System.Action<List<MiniGameInfoTextData>, Dictionary<System.Int32, MiniGameInfoTextData>> onLoaded, bool updateCurrentData = false)
		{
			((IHttpProtcol)UnityPlayerWebRequest.Instance).ReadSpreadSheet(new ReadSpreadSheetReqModel(spreadSheetID), OnError, data => 
			{
				// updateCurrentData becomes CommonLoad's forceReload, so a live read replaces
				// already loaded data only when it is true.
				var (tempList, tempDictionary) = CommonLoad(data.jsonObject, updateCurrentData);
				onLoaded?.Invoke(tempList, tempDictionary);
			});
		}

		public static (List<MiniGameInfoTextData> resultList, Dictionary<System.Int32, MiniGameInfoTextData> resultDictionary) CommonLoad(Dictionary<string, Dictionary<string, List<string>>> jsonObject, bool forceReload)
		{
			var tempDictionary = new Dictionary<System.Int32, MiniGameInfoTextData>();
			var tempList = new List<MiniGameInfoTextData>();
			TypeMap.Init();

			var fields = typeof(MiniGameInfoTextData).GetFields(BindingFlags.Public | BindingFlags.Instance);
			var csharpHeaderList = new List<(string name, string header, string type)>(); // ◆ namevariable : name : nameType
			var columns = new List<List<string>>();

			// Selects this table's sheet by name; the other sheets in the same spreadsheet JSON
			// are ignored.
			var sheetObject = jsonObject["MiniGameInfoTextData"];
			foreach (var key in sheetObject.Keys)
			{
				var header = key.Replace(" ", "").Split(':');
				var variableName = header[0];
				var type = header[1];
				csharpHeaderList.Add((key, variableName, type));
				var contents = sheetObject[key];
				columns.Add(contents);
			}
			if (columns.Count == 0) return (tempList, tempDictionary);

			var rowCount = columns[0].Count;
			// Row count comes from the first column; any later column with fewer cells throws
			// ArgumentOutOfRangeException here.
			for (var i = 0; i < rowCount; i++)
			{
				var temp = new MiniGameInfoTextData();

				for (var j = 0; j < csharpHeaderList.Count; j++)
				{
					try
					{
						// Header types are looked up as written after spaces are removed, so
						// "Enum<Foo>" misses StrMap and is handled in the catch block.
						var type = TypeMap.StrMap[csharpHeaderList[j].type];
						var typeString = csharpHeaderList[j].type;
						if (typeString.StartsWith(" < ") && typeString.Substring(1, 4) == "Enum" && typeString.EndsWith(">"))
						{
							Debug.Log("It's Enum");
						}
						var obj = TypeMap.Map[type].Read(columns[j][i]);
						fields[j].SetValue(temp, obj);
					}
					catch (Exception e)
					{
						if (e is UGSValueParseException)
						{
							Debug.LogError($"<color=red> UGS Value Parse Failed! </color>");
							Debug.LogError(e);
							// The null list is what Load checks to avoid marking the table as
							// loaded.
							return (null, null);
						}

						string typeName = csharpHeaderList[j].type;
						typeName = typeName.Replace("Enum<", "");
						typeName = typeName.Replace(">", "");
						
						var obj = TypeMap.EnumMap[typeName].Read(columns[j][i]);
						fields[j].SetValue(temp, obj);
					}
				}

				tempList.Add(temp);
				// A duplicate index throws from Dictionary.Add; the exception is not caught and
				// leaves the static collections unchanged.
				tempDictionary.Add(temp.index, temp);
			}

			// On a later load without force, the parsed rows are only returned, and the getters
			// keep serving the earlier data.
			if (isLoaded == false | forceReload)
			{
				MiniGameInfoTextDataList = tempList;
				MiniGameInfoTextDataMap = tempDictionary;
				isLoaded = true;
			}
			
			return (tempList, tempDictionary);
		}
		
		
		public static void Write(MiniGameInfoTextData data, System.Action<WriteObjectResult> onWriteCallback = null)
		{
			TypeMap.Init();

			var fields = typeof(MiniGameInfoTextData).GetFields(BindingFlags.Public | BindingFlags.Instance);
			var str = new string[fields.Length];
			for (int i = 0; i < fields.Length; ++i)
			{
				Type type = fields[i].FieldType;
				var result = (string)null;
				if (type.IsEnum)
				{
					// EnumMap is keyed by the bare enum type name, the same form CommonLoad
					// extracts from an Enum<> header.
					result = TypeMap.EnumMap[type.Name].Write(fields[i].GetValue(data));
				}
				else
				{
					result = TypeMap.Map[type].Write(fields[i].GetValue(data));
				}

				str[i] = result;
			}
			
			// The row goes to the worksheet identified by sheetID, while reads select the sheet by
			// name.
			UnityPlayerWebRequest.Instance.WriteObject(new WriteObjectReqModel(spreadSheetID, sheetID, str[0], str), OnError, onWriteCallback);
		}
		
		
		public static Dictionary<System.Int32, MiniGameInfoTextData> MiniGameInfoTextDataMap = new Dictionary<System.Int32, MiniGameInfoTextData>();
		public static List<MiniGameInfoTextData> MiniGameInfoTextDataList = new List<MiniGameInfoTextData>();
		
		
		public static void OnError(Exception e)
		{
			UnityGoogleSheet.OnTableError(e);
		}
	}
}
