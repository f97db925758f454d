/*
 * Shows a reward panel with a close button held back by a three-second countdown, and grants
 * energy when the claim button is pressed. Init resets the countdown and chooses the close
 * behaviour, and Update runs it each frame. A claim fires three GET requests in a row without
 * waiting between them. Only the add_muscle response changes state: it adds the returned amount to
 * ENERGY, shows a success dialog, refreshes the UI and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BestHTTP;
using SimpleJSON;

public class AddPowerPanel : MonoSingleton<AddPowerPanel>
{

	private Button getBtn;
	private Button closeBtn;
    private Text timeText;
	private int Data;

	private int type;
	
	/// <summary>
	/// Finds its buttons and countdown text by child path, so the panel's hierarchy must contain
	/// "Image/Button", "close/close" and "close/Text".
	/// </summary>
	void Awake()
	{
		getBtn = transform.Find("Image/Button").GetComponent<Button>();
		getBtn.onClick.AddListener(OnClickAddEnergy);
		closeBtn = transform.Find("close/close").GetComponent<Button>();
        closeBtn.onClick.AddListener(OnCloseClick);
		timeText = transform.Find("close/Text").GetComponent<Text>();
    }
	/// <summary>
	/// Seconds left before the close button appears; Init sets it back to 3.
	/// </summary>
	float time = 3;
	/// <summary>
	/// Counts down each frame and shows the truncated whole seconds: 2.7 shows "2" and 0.4 shows
	/// "0". Below zero it is clamped to 0 and the button is shown, so each later frame stays in
	/// that branch until Init resets it.
	/// </summary>
	private void Update()
	{
        time -= Time.deltaTime;
        if (time >= 0)
        {
            closeBtn.gameObject.SetActive(false);
            timeText.text = ((int)time).ToString();
        }
        else {
            time = 0;
            closeBtn.gameObject.SetActive(true);
        }
	}
	
    /// <summary>
    /// Call each time the panel opens. A data of 0, the default, makes closing also send
    /// "RefreshPlayer".
    /// </summary>
    public void Init(int data = 0)
	{
        Data = data;
        time = 3;
	}

	
	private void OnCloseClick()
	{
		Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        Singleton<MainManager>.Instance.pause = false;
        gameObject.SetActive(false);
        Singleton<EventManager>.Instance.Send("RefreshUI");

        if (Data == 0)
        {
            Singleton<EventManager>.Instance.Send("RefreshPlayer");
        }

	}

	public void OnClickAddEnergy()
	{
		Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        closeCall();
	}
    /// <summary>
    /// Sends the three requests in order but does not wait for any of them, so they may finish in
    /// any order. The pause flag is cleared before any response arrives.
    /// </summary>
    private void closeCall()
    {
        Dictionary<string, string> parm = new Dictionary<string, string>();
        parm.Add("uid", ApplicationData.Instance.UID);
        parm.Add("type", "1");
        APIRequest.Create("").Send(HTTPMethods.Get, "video/in", parm, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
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
        reportParam.Add("type", type.ToString());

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


        Singleton<MainManager>.Instance.pause = false;

        Dictionary<string, string> muscleParam = new Dictionary<string, string>();
        muscleParam.Add("uid", ApplicationData.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "game/add_muscle", muscleParam, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
        {
            if (isSuccess)
            {
                // Reads data.num from the response and adds it to the stored energy. If the
                // request fails, only an error is logged and the panel stays open.
                int num = (int)JSON.Parse(responseText)["data"]["num"];
                ApplicationData.Instance.ENERGY += num;
                MonoSingleton<DialogPanel>.Instance.showDialog("奖励领取成功");
                Singleton<EventManager>.Instance.Send("RefreshUI");
                gameObject.SetActive(false);
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        }, null);


    }


}
