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
	public class White1 :GoogleSheet.ITable
	{
		private static bool isLoaded = false;
		private static string spreadSheetID = "YOUR_SPREADSHEET_ID";
		private static string sheetID = "1168977536";
		private static UnityFileReader reader = new UnityFileReader();
		public double timing;
		public List<int> normalNoteDuration;
		public List<int> hardNoteDuration;
		public List<int> bossNoteDuration;

		public static Dictionary<double, White1> White1Map = new Dictionary<double,White1>();
		public static List<White1> White1List = new List<White1>();

		public delegate void OnLoadedFromGoogleSheets(List<White1> loadedList, Dictionary<double, White1> loadedDictionary );
		public static List<White1> GetList()
		{
			if(isLoaded == false)
			{
				Load();
			}
			return White1List;
		}

		public static Dictionary<double, White1> GetDictionary()
		{
			if(isLoaded == false)
			{
				Load();
			}
			return White1Map;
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

		public static void LoadFromGoogle(System.Action<List<White1>, Dictionary<double, White1>> onLoaded, bool updateCurrentData = false)
		{
			((IHttpProtcol)UGS.UnityPlayerWebRequest.Instance).ReadSpreadSheet( new ReadSpreadSheetReqModel(spreadSheetID),OnError ,(data)=>{
				var result = CommonLoad(data.jsonObject, updateCurrentData);
				onLoaded?.Invoke(result.Item1, result.Item2);
			});
		}

		public static (List<White1>, Dictionary<double, White1>) CommonLoad(Dictionary<string,Dictionary<string,List<string>>> jsonObject, bool forceReload)
		{
			var dictionary = new Dictionary<double, White1>();
			var list = new List<White1>();
			GoogleSheet.Type.TypeMap.Init();
			FieldInfo[] fs;
			#pragma warning disable 0168
			fs = typeof(White1).GetFields(BindingFlags.Instance | BindingFlags.Public);
			List<(string, string,string)> colNames = new List<(string, string, string)>();
			List<List<string>> cells = new List<List<string>>();

			var sheet = jsonObject["White1"];
			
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
					White1 white1 = new White1();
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
							fs[i].SetValue(white1, value);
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
							fs[i].SetValue(white1, value);
						}
					}
					list.Add(white1);
					dictionary.Add(white1.timing,white1);
				}

				if(!(isLoaded == true && forceReload == false))
				{
					White1List = list;
					White1Map = dictionary;
					isLoaded = true;
				}
			}
			return (list, dictionary);
		}

		public static void Write(White1 data, System.Action<WriteObjectResult> onWriteCallback = null)
		{
			GoogleSheet.Type.TypeMap.Init();
			FieldInfo[] fs;
			#pragma warning disable 0168
			fs = typeof(White1).GetFields(BindingFlags.Instance | BindingFlags.Public);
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
	}//end of class White1
}
