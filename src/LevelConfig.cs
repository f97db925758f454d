/*
 * Parses level definitions from a JSON response into the static levelDic, keyed by each entry's
 * "level" value. A later entry with the same level replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class LevelConfig
{
	public static void Load(string args)
	{
		JSONNode jsonnode = JSON.Parse(args)["data"];
		for (int i = 0; i < jsonnode.Count; i++)
		{
			if (jsonnode[i] != null)
			{
				int num = (int)jsonnode[i]["level"];
				if (!levelDic.ContainsKey(num))
				{
					levelDic[num] = new LevelInfo();
				}
				LevelInfo levelInfo = readInfo(jsonnode[i]);
				levelDic[num] = levelInfo;
			}
		}
	}

	/// <summary>
	/// Grid cells come as comma-separated "h-v" pairs counted from 1 and are stored counted from 0:
	/// "3-5" becomes h=2, v=4. A malformed pair makes int.Parse throw. Only the first element of
	/// map_path_turn is read.
	/// </summary>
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
		// ToString on a string node includes its quotes, so the quotes are removed before
		// splitting.
		string[] array = jsonNode["map_str_turn"].ToString().Replace("\"", "").Split(',');
		foreach (string text in array)
		{
			string[] posPart = text.Split('-');
			levelInfo.posList.Add(new PosInfo
			{
				h = int.Parse(posPart[0]) - 1,
				v = int.Parse(posPart[1]) - 1
			});
		}
		string[] pathArray = jsonNode["map_path_turn"][0].ToString().Replace("\"", "").Split(',');
		foreach (string pathText in pathArray)
		{
			string[] pathPart = pathText.Split('-');
			levelInfo.pathList.Add(new PosInfo
			{
				h = int.Parse(pathPart[0]) - 1,
				v = int.Parse(pathPart[1]) - 1
			});
		}
		string[] startPart = ((string)jsonNode["map_start_point"]).Split('-');
		levelInfo.player = new PosInfo
		{
			h = int.Parse(startPart[0]) - 1,
			v = int.Parse(startPart[1]) - 1
		};
		return levelInfo;
	}

	public static Dictionary<int, LevelInfo> levelDic = new Dictionary<int, LevelInfo>();
}
