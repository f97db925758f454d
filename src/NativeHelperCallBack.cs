/*
 * Receives string callbacks: a video-close notice that runs the assigned onCloseAction, and a
 * login code exchanged for a user id.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BestHTTP;
using SimpleJSON;

public class NativeHelperCallBack : Singleton<NativeHelperCallBack>
{
	public Action onCloseAction;

	//	广告关闭时的回调
	public void onVideoCloseCallBack(string data)
	{
		// Expects at least two comma-separated fields, or indexing throws before the action runs.
		string[] arr = data.Split(',');
		var videoKey = arr[0]; //取到的广告位置
		var isStartUp = arr[1]; //是否是第一次启动

		if (onCloseAction != null)
		{
			onCloseAction();
		}
	}

	//	微信code返回
	public void onWxCode(string code)
	{
		Dictionary<string, string> parm = new Dictionary<string, string>();
		parm.Add("code", code);
		parm.Add("uid", ApplicationData.Instance.UID);
		// Posts the code with the current uid to login/to. On success it replaces the stored UID
		// with the returned one.
		APIRequest.Create("").Send(HTTPMethods.Post, "login/to", parm, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{
				int uid = (int)JSON.Parse(responseText)["data"]["uid"];
				ApplicationData.Instance.UID = uid.ToString();
				MonoSingleton<DialogPanel>.Instance.showDialog("登陆成功！");
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);
	}
}
