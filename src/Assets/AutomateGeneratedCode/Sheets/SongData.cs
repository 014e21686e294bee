using UnityEngine;
using GoogleSheet.Attribute;
using System.Reflection;
using GoogleSheet.Type;
using GoogleSheet.Protocol.v2.Req;
using GoogleSheet.Protocol.v2.Res;
using GoogleSheet.Debug;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;
using Newtonsoft.Json;
using UGS.IO;
using UGS;
using UGS.Utility;
using GoogleSheet.Util;
#pragma warning disable 0219
namespace SongDB_Sheet
{
	[TableStruct]
	public class SongData :GoogleSheet.ITable
	{
		private static bool isLoaded = false;
		private static string spreadSheetID = "YOUR_SPREADSHEET_ID";
		private static string sheetID = "1755726386";
		private static UnityFileReader reader = new UnityFileReader();
		public int index;
		public int songStartIdx;
		public string songName;
		public List<string> difficultyList;
		public List<int> bpm;
		public string songCategory;

		public static Dictionary<int, SongData> SongDataMap = new Dictionary<int,SongData>();
		public static List<SongData> SongDataList = new List<SongData>();

		public delegate void OnLoadedFromGoogleSheets(List<SongData> loadedList, Dictionary<int, SongData> loadedDictionary );
		public static List<SongData> GetList()
		{
			if(isLoaded == false)
			{
				Load();
			}
			return SongDataList;
		}

		public static Dictionary<int, SongData> GetDictionary()
		{
			if(isLoaded == false)
			{
				Load();
			}
			return SongDataMap;
		}

		public static void Load(bool forceReload = false)
		{
			if(isLoaded == true && !forceReload) 
				return;

			string jsonDataString;
#if UNITY_EDITOR
			jsonDataString = reader.ReadData("SongDB_Sheet");
#else
			jsonDataString = reader.ReadData("SongDB_Sheet");
#endif
			if(jsonDataString != null)
			{
				ReadSpreadSheetResult jsonData = JsonConvert.DeserializeObject<ReadSpreadSheetResult>(jsonDataString);
				if (CommonLoad(jsonData.jsonObject, forceReload).Item1 == null)
					return;

				if(isLoaded == false)
				{
					isLoaded = true;
				}
			}
		}

		public static void LoadFromGoogle(System.Action<List<SongData>, Dictionary<int, SongData>> onLoaded, bool updateCurrentData = false)
		{
			((IHttpProtcol)UGS.UnityPlayerWebRequest.Instance).ReadSpreadSheet( new ReadSpreadSheetReqModel(spreadSheetID),OnError ,(data)=>{
				var result = CommonLoad(data.jsonObject, updateCurrentData);
				onLoaded?.Invoke(result.Item1, result.Item2);
			});
		}

		public static (List<SongData>, Dictionary<int, SongData>) CommonLoad(Dictionary<string,Dictionary<string,List<string>>> jsonObject, bool forceReload)
		{
			var dictionary = new Dictionary<int, SongData>();
			var list = new List<SongData>();
			GoogleSheet.Type.TypeMap.Init();
			FieldInfo[] fs;
			#pragma warning disable 0168
			fs = typeof(SongData).GetFields(BindingFlags.Instance | BindingFlags.Public);
			List<(string, string,string)> colNames = new List<(string, string, string)>();
			List<List<string>> cells = new List<List<string>>();

			var sheet = jsonObject["SongData"];
			
			foreach(string key in sheet.Keys)
			{
				string[] s = key.Replace(" ","").Split(':');
				string dataName = s[0];
				string dataType = s[1];
				colNames.Add((key,dataName,dataType));
				List<string> cs = sheet[key];
				cells.Add(cs);
			}

			if(cells.Count != 0)
			{
				int count = cells[0].Count;
				for(int j = 0 ; j < count ; j ++)
				{
					SongData songdata = new SongData();
					for (int i = 0; i < colNames.Count; i++)
					{
						try
						{
							Type tt = GoogleSheet.Type.TypeMap.StrMap[colNames[i].Item3];
							string typeStr = colNames[i].Item3;
							if(typeStr.StartsWith(" < ") && typeStr.Substring(1,4)=="Enum" && typeStr.EndsWith(">"))
							{
								Debug.Log("It's Enum");
							}
							object value = GoogleSheet.Type.TypeMap.Map[tt].Read(cells[i][j]);
							fs[i].SetValue(songdata, value);
						}
						catch (Exception e)
						{
							if(e is UGSValueParseException)
							{
								Debug.LogError("<color=red> UGS Value Parse Failed! </color>");
								Debug.LogError(e);
								return (null, null);
							}
							string typeStr = colNames[i].Item3;
							typeStr = typeStr.Replace("Enum<","");
							typeStr = typeStr.Replace(">","");
							object value = TypeMap.EnumMap[ typeStr].Read(cells[i][j]);
							fs[i].SetValue(songdata, value);
						}
					}
					list.Add(songdata);
					dictionary.Add(songdata.index,songdata);
				}

				if(!(isLoaded == true && forceReload == false))
				{
					SongDataList = list;
					SongDataMap = dictionary;
					isLoaded = true;
				}
			}
			return (list, dictionary);
		}

		public static void Write(SongData data, System.Action<WriteObjectResult> onWriteCallback = null)
		{
			GoogleSheet.Type.TypeMap.Init();
			FieldInfo[] fs;
			#pragma warning disable 0168
			fs = typeof(SongData).GetFields(BindingFlags.Instance | BindingFlags.Public);
			string[] cells = new string[fs.Length];

			for (int i = 0; i < fs.Length; i++)
			{
				Type tt = fs[i].FieldType;
				string cell = null;
				if(tt.IsEnum)
				{
					cell = GoogleSheet.Type.TypeMap.EnumMap[tt.Name].Write(fs[i].GetValue(data));
				}
				else
				{
					cell = GoogleSheet.Type.TypeMap.Map[tt].Write(fs[i].GetValue(data));
				}
			    cells[i] = cell;
			}
			UGS.UnityPlayerWebRequest.Instance.WriteObject( new WriteObjectReqModel(
				spreadSheetID,
				sheetID,
				cells[0],
				cells
				),OnError , onWriteCallback );
		}

		public static void OnError(Exception e)
		{
			UnityGoogleSheet.OnTableError(e);
		}
	}//end of class SongData
}
