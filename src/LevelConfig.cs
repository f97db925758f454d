using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class LevelConfig
{
	/// <summary>
	/// Stores each entry of "data" under its "level" number; a later entry with the same level
	/// replaces the earlier one.
	/// </summary>
	public static void Load(string args)
	{
		JSONNode jsonnode = JSON.Parse(args)["data"];
		for (int i = 0; i < jsonnode.Count; i++)
		{
			if (!(jsonnode[i] == null))
			{
				int num = (int)jsonnode[i]["level"];
				if (!LevelConfig.levelDic.ContainsKey(num))
				{
					LevelConfig.levelDic[num] = new LevelInfo();
				}
				LevelInfo levelInfo = LevelConfig.readInfo(jsonnode[i]);
				LevelConfig.levelDic[num] = levelInfo;
			}
		}
	}

	public static LevelInfo readInfo(JSONNode jsonNode)
	{
		if (jsonNode == null)
		{
			return null;
		}
		LevelInfo levelInfo = new LevelInfo();
		levelInfo.id = (int)jsonNode["id"];
		levelInfo.timeList = (int)jsonNode["end_time"];
		levelInfo.tipgoldList = (int)jsonNode["tip_gold"];
		levelInfo.tipgoldxList = (int)jsonNode["tip_gold_x"];
		// ToString keeps the JSON quotes, so they are stripped before splitting. Entries are
		// one-based "h-v", e.g. "3-5" becomes h=2, v=4.
		string[] array = jsonNode["map_str_turn"].ToString().Replace("\"", "").Split(new char[]
		{
			','
		});
		foreach (string text in array)
		{
			string[] array3 = text.Split(new char[]
			{
				'-'
			});
			levelInfo.posList.Add(new PosInfo
			{
				h = int.Parse(array3[0]) - 1,
				v = int.Parse(array3[1]) - 1
			});
		}
		// Only the first path in map_path_turn is read.
		string[] array4 = jsonNode["map_path_turn"][0].ToString().Replace("\"", "").Split(new char[]
		{
			','
		});
		foreach (string text2 in array4)
		{
			string[] array6 = text2.Split(new char[]
			{
				'-'
			});
			levelInfo.pathList.Add(new PosInfo
			{
				h = int.Parse(array6[0]) - 1,
				v = int.Parse(array6[1]) - 1
			});
		}
		// int.Parse throws on a missing or malformed "h-v" value, aborting the whole Load.
		string[] array7 = ((string)jsonNode["map_start_point"]).Split(new char[]
		{
			'-'
		});
		levelInfo.player = new PosInfo
		{
			h = int.Parse(array7[0]) - 1,
			v = int.Parse(array7[1]) - 1
		};
		return levelInfo;
	}

	public static Dictionary<int, LevelInfo> levelDic = new Dictionary<int, LevelInfo>();
}
