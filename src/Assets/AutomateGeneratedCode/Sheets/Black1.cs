/*
 * Turns one worksheet of a Google spreadsheet into typed Black1 rows, kept in a static list and a
 * static dictionary keyed by timing. Rows come either from a locally saved copy of the spreadsheet
 * (Load, run lazily by GetList and GetDictionary) or from a live read (LoadFromGoogle). Both
 * routes feed the same column-wise JSON into CommonLoad, which fills fields by column position
 * through the TypeMap readers. Write goes the other way, turning one instance into a row of
 * strings for the sheet.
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
namespace SongDB_Sheet
{
	[TableStruct]
	public class Black1 : ITable
	{
		/// <summary>
		/// This is the dictionary key, so two rows with the same timing make Dictionary.Add throw
		/// and abort the load.
		/// </summary>
		public double timing;
		public List<System.Int32> normalNoteDuration;
		public List<System.Int32> hardNoteDuration;
		public List<System.Int32> bossNoteDuration;
		
		public static List<Black1> GetList()
		{
			if (!isLoaded)
			{
				Load();
			}

			return Black1List;
		}

		public static Dictionary<System.Double, Black1> GetDictionary()
		{
			if (!isLoaded)
			{
				Load();
			}

			return Black1Map;
		}

		/// <summary>
		/// Set once rows have been published to the static collections; it gates lazy loading and
		/// whether CommonLoad replaces those collections.
		/// </summary>
		private static bool isLoaded = false;
		private static string spreadSheetID = "SONG_DB_SPREADSHEET_ID";
		private static string sheetID = "1136557958";
		private static UnityFileReader reader = new UnityFileReader();
		
		

		public static void Load(bool forceReload = false)
		{
			if (isLoaded && !forceReload)
			{
				return; // If data is already loaded and not forced to reload, return
			}

			// The saved text holds the whole spreadsheet, not just this sheet; CommonLoad picks
			// out the sheet named Black1.
			string savedData = reader.ReadData("SongDB_Sheet");
			if (savedData != null)
			{
				var data = JsonConvert.DeserializeObject<ReadSpreadSheetResult>(savedData);
				// A null list means some cell failed to parse, so isLoaded stays false and the
				// existing collections are left as they were.
				if (CommonLoad(data.jsonObject, forceReload).Item1 == null)
					return;
				if (!isLoaded)
				{
					isLoaded = true;
				}
			}
		}

		public delegate void OnLoadedFromGoogleSheets(List<Black1> loadedList, Dictionary<System.Double, Black1> loadedDictionary);

		public static void LoadFromGoogle(System.Action<List<Black1>, Dictionary<System.Double, Black1>> onLoaded, bool updateCurrentData = false)
		{
			((IHttpProtcol)UnityPlayerWebRequest.Instance).ReadSpreadSheet(new ReadSpreadSheetReqModel(spreadSheetID), OnError, data => 
			{
				var (tempList, tempDictionary) = CommonLoad(data.jsonObject, updateCurrentData);
				onLoaded?.Invoke(tempList, tempDictionary);
			});
		}

		public static (List<Black1> resultList, Dictionary<System.Double, Black1> resultDictionary) CommonLoad(Dictionary<string, Dictionary<string, List<string>>> jsonObject, bool forceReload)
		{
			var tempDictionary = new Dictionary<System.Double, Black1>();
			var tempList = new List<Black1>();
			TypeMap.Init();

			var fields = typeof(Black1).GetFields(BindingFlags.Public | BindingFlags.Instance);
			var csharpHeaderList = new List<(string name, string header, string type)>(); // ◆ namevariable : name : nameType
			var columns = new List<List<string>>();

			var sheetObject = jsonObject["Black1"];
			foreach (var key in sheetObject.Keys)
			{
				// A header such as "timing : double" loses its spaces and splits into "timing" and
				// "double"; a header without a colon throws here.
				var header = key.Replace(" ", "").Split(':');
				var variableName = header[0];
				var type = header[1];
				csharpHeaderList.Add((key, variableName, type));
				var contents = sheetObject[key];
				columns.Add(contents);
			}
			if (columns.Count == 0) return (tempList, tempDictionary);

			// The first column's length sets the row count, so a shorter later column throws when
			// indexed.
			var rowCount = columns[0].Count;
			for (var i = 0; i < rowCount; i++)
			{
				var temp = new Black1();

				for (var j = 0; j < csharpHeaderList.Count; j++)
				{
					try
					{
						// A type string like "Enum<Foo>" is not in StrMap, so this lookup throws
						// and the catch block reads the cell as an enum instead.
						var type = TypeMap.StrMap[csharpHeaderList[j].type];
						var typeString = csharpHeaderList[j].type;
						if (typeString.StartsWith(" < ") && typeString.Substring(1, 4) == "Enum" && typeString.EndsWith(">"))
						{
							Debug.Log("It's Enum");
						}
						var obj = TypeMap.Map[type].Read(columns[j][i]);
						// Column j goes into the j-th public field, so the sheet's column order
						// must follow the field order.
						fields[j].SetValue(temp, obj);
					}
					catch (Exception e)
					{
						if (e is UGSValueParseException)
						{
							Debug.LogError($"<color=red> UGS Value Parse Failed! </color>");
							Debug.LogError(e);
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
				tempDictionary.Add(temp.timing, temp);
			}

			// Publishes only on first load or a forced reload; otherwise the caller gets the new
			// rows while GetList keeps returning the old ones.
			if (isLoaded == false | forceReload)
			{
				Black1List = tempList;
				Black1Map = tempDictionary;
				isLoaded = true;
			}
			
			return (tempList, tempDictionary);
		}
		
		
		public static void Write(Black1 data, System.Action<WriteObjectResult> onWriteCallback = null)
		{
			TypeMap.Init();

			var fields = typeof(Black1).GetFields(BindingFlags.Public | BindingFlags.Instance);
			var str = new string[fields.Length];
			for (int i = 0; i < fields.Length; ++i)
			{
				Type type = fields[i].FieldType;
				var result = (string)null;
				if (type.IsEnum)
				{
					result = TypeMap.EnumMap[type.Name].Write(fields[i].GetValue(data));
				}
				else
				{
					result = TypeMap.Map[type].Write(fields[i].GetValue(data));
				}

				str[i] = result;
			}
			
			// str[0] is the first field, timing, which is the same value CommonLoad keys the
			// dictionary on; it is passed alongside the full row.
			UnityPlayerWebRequest.Instance.WriteObject(new WriteObjectReqModel(spreadSheetID, sheetID, str[0], str), OnError, onWriteCallback);
		}
		
		
		public static Dictionary<System.Double, Black1> Black1Map = new Dictionary<System.Double, Black1>();
		public static List<Black1> Black1List = new List<Black1>();
		
		
		public static void OnError(Exception e)
		{
			UnityGoogleSheet.OnTableError(e);
		}
	}
}
