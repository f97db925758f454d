/*
 * Runs a red-packet panel. Closing it hides the panel, brings back the sibling "homePanel" and
 * sends "RefreshPlayer". Opening the packet fires three GET requests without waiting between them.
 * Only the click_draw_red_packet response changes state: it adds the returned gold to COIN, puts
 * homePanel back on top, shows a success dialog, hides this panel and refreshes the UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BestHTTP;
using SimpleJSON;

public class GetPanel : MonoSingleton<GetPanel>
{
	private Button closeBtn;
	private Button openBtn;
	private int type;
	/// <summary>
	/// Wires the buttons in Start rather than Awake, so the clicks are live only after the first
	/// frame the panel is active. The child paths "close/close" and "redbag/open" must exist.
	/// </summary>
	void Start()
	{
		closeBtn = transform.Find("close/close").GetComponent<Button>();
		closeBtn.onClick.AddListener(OnCloseClick);
		openBtn = transform.Find("redbag/open").GetComponent<Button>();
		openBtn.onClick.AddListener(OpenClick);
    }

	public void Init(string data = null)
	{
		
	}

	/// <summary>
	/// 关闭
	/// </summary>
	private void OnCloseClick()
	{
		Singleton<AudioManager>.Instance.PlayEffectAudio("click");
		gameObject.SetActive(false);
		// homePanel has to be a sibling of this panel under the same parent. It is moved last so
		// it draws on top.
		transform.parent.Find("homePanel").gameObject.SetActive(true);
		transform.parent.Find("homePanel").transform.SetAsLastSibling();
		Singleton<EventManager>.Instance.Send("RefreshPlayer");
	}

	void OnCloseCall()
	{
		Dictionary<string, string> videoParam = new Dictionary<string, string>();
		videoParam.Add("uid", ApplicationData.Instance.UID);
		videoParam.Add("type", "2");
		APIRequest.Create("").Send(HTTPMethods.Get, "video/in", videoParam, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{

			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);


		Dictionary<string, string> reportParam = new Dictionary<string, string>();
		reportParam.Add("uid", ApplicationData.Instance.UID);
		reportParam.Add("type", this.type.ToString());

		APIRequest.Create("").Send(HTTPMethods.Get, "adve/reported", reportParam, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{

			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);

        Debug.Log("OnCloseAction*********");
        
        Dictionary<string, string> parm = new Dictionary<string, string>();
        parm.Add("uid", ApplicationData.Instance.UID);
		APIRequest.Create("").Send(HTTPMethods.Get, "game/click_draw_red_packet", parm, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
        {
            if (isSuccess)
            {
                // Reads data.gold from the response. If the request fails, the panel stays open
                // and nothing is credited.
                int num = (int)JSON.Parse(responseText)["data"]["gold"];
                ApplicationData.Instance.COIN += num;
                transform.parent.Find("homePanel").gameObject.SetActive(true);
                transform.parent.Find("homePanel").transform.SetAsLastSibling();
                MonoSingleton<DialogPanel>.Instance.showDialog("奖励领取成功");
                gameObject.SetActive(false);
                Singleton<EventManager>.Instance.Send("RefreshUI");
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        }, null);
    }

	private void OpenClick()
	{
		Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        OnCloseCall();
        
	}

}
