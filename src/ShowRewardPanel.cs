/*
 * Drives a reward-exchange panel. Init clears the scrolling content, fetches the reward sets from
 * tuixy/page, builds one toggle per set from a prefab chosen by the set's number, then turns on
 * the stored selection. Turning a toggle on reports the choice to tuixy/select and keeps its
 * tmp_id in id, which the redeem button later sends to tuixy/submit. The submit answer's status
 * picks the next step, and status 4 leads to OnCloseCall, which fires three requests and reloads
 * the list when the exchange succeeds. Start reads contentTrans, which only Init sets, so Init
 * must run before Start.
 */
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShowRewardPanel : MonoSingleton<ShowRewardPanel>
{
    /// <summary>
    /// Prefabs picked by a set's number: 4 uses the first, 16 the second and 64 the third.
    /// </summary>
    public GameObject[] preList;                //预设
    private Button closeBtn;                    //关闭按钮
    private Transform contentTrans;             //显示内容
    private GameObject showTrans;               //兑换界面
    private Image rewardImg;                    //奖励图片
    private Transform light;                    //光芒
    private Transform star1;                    //star1
    private Transform star2;                    //star2
    private Button showCloseBtn;                //兑换界面关闭按钮
    /// <summary>
    /// The tmp_id of the toggle last turned on, sent as "tap" by both the redeem and the ssubmit
    /// requests.
    /// </summary>
    private int id;                             //兑换类型
    private ToggleGroup group;                  //组
    private Button redeemBtn;                   //兑换按钮
    private GameObject obj;                     //预设
    private int type;                           //兑换类型

    // Use this for initialization
    void Start()
    {
        closeBtn = transform.Find("close").GetComponent<Button>();
        light = transform.Find("show/light");
        star1 = transform.Find("show/star1");
        star2 = transform.Find("show/star2");
        showTrans = transform.Find("show").gameObject;
        rewardImg = transform.Find("show/reward").GetComponent<Image>();
        showCloseBtn = transform.Find("show/close").GetComponent<Button>();
        redeemBtn = transform.Find("Button").GetComponent<Button>();
        // The ToggleGroup on the content keeps at most one reward set on at a time.
        group = contentTrans.GetComponent<ToggleGroup>();

        // Both stars fade toward full opacity and scale toward unit size over one second, then
        // play back and forth without end (-1 loops).
        star1.GetComponent<Image>().DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);
        star2.GetComponent<Image>().DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);
        star1.DOScale(Vector3.one, 1).SetLoops(-1, LoopType.Yoyo);
        star2.DOScale(Vector3.one, 1).SetLoops(-1, LoopType.Yoyo);
        closeBtn.onClick.AddListener(OnClickClose);
        showCloseBtn.onClick.AddListener(OnCloseShow);
        redeemBtn.onClick.AddListener(OnClickRedeem);
    }

    private void Update()
    {
        // Spins the light clockwise about z at 60 degrees per second, independent of frame rate.
        light.Rotate(new Vector3(0, 0, -Time.deltaTime * 60));
    }
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        contentTrans = transform.Find("Scroll View/Viewport/Content");
        // A zero-duration tween snaps the content back to the start of the scroll before the list
        // is rebuilt.
        contentTrans.GetComponent<RectTransform>().DOAnchorPosX(0, 0, false);

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        if (contentTrans.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so childCount and the child indices
            // stay stable while this loop runs.
            for (int i = 0; i < contentTrans.childCount; i++)
            {
                Destroy(contentTrans.GetChild(i).gameObject);
            }
        }
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/page", dic, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                // The page array under data holds one entry per reward set.
                var json = JSON.Parse(responseText)["data"]["page"];
                // Each set gets 648 units of width, so three sets make the content 1944 by 900.
                contentTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(json.Count * 648, 900);
                for (int i = 0; i < json.Count; i++)
                {
                    int tmpid = json[i]["tmp_id"];//兑换类型id
                    int number = json[i]["number"];//解救奖励
                    switch (number)
                    {
                        case 4:
                            obj = Instantiate<GameObject>(preList[0], contentTrans);
                            break;
                        case 16:
                            obj = Instantiate<GameObject>(preList[1], contentTrans);
                            break;
                        case 64:
                            obj = Instantiate<GameObject>(preList[2], contentTrans);
                            break;
                        default:
                            break;
                    }
                    // The name holds tmp_id, which OnValueChange parses back and the selection
                    // lookup finds.
                    obj.name = tmpid.ToString();
                    Toggle tog = obj.GetComponent<Toggle>();
                    tog.group = group;
                    // The delegate captures this iteration's tog, so each listener passes its own
                    // toggle to OnValueChange.
                    tog.onValueChanged.AddListener(delegate (bool isOn)
                    {
                        OnValueChange(tog, isOn);
                    });
                    // The set's background image loads into the prefab's second child.
                    Singleton<ImageLoader>.Instance.LoadImage((string)json[i]["bg"], obj.transform.GetChild(1).GetComponent<Image>(), false);
                    for (int j = 0; j < json[i]["child"].Count; j++)
                    {
                        if (json[i]["child"][j]["show_img"] != null)
                        {
                            // A child's number counts from 1: number 3 shows and fills GetChild(2)
                            // under the background, while children without show_img stay as the
                            // prefab left them.
                            obj.transform.GetChild(1).GetChild((int)json[i]["child"][j]["number"] - 1).gameObject.SetActive(true);
                            Singleton<ImageLoader>.Instance.LoadImage((string)json[i]["child"][j]["show_img"], obj.transform.GetChild(1).GetChild((int)json[i]["child"][j]["number"] - 1).GetComponent<Image>(), false);
                        }
                    }
                }
                // Turning the stored selection on fires onValueChanged, which sends the select
                // request. A stored selection that is not listed falls back to the first set.
                Transform selected = contentTrans.Find(ApplicationData.Instance.SELECT_REWARDINT.ToString());
                if (selected == null && json.Count > 0) selected = contentTrans.GetChild(0);
                if (selected != null) selected.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// Toggle值发生变化
    /// </summary>
    /// <param name="tog"></param>
    /// <param name="ison"></param>
    void OnValueChange(Toggle tog, bool ison)
    {
        // Only the toggle turned on sends its selection; the one the group turns off does not.
        if (!ison) return;
        // The toggle's name is the tmp_id written in Init, so this parse yields the set's id; id
        // changes even if the request then fails.
        id = int.Parse(tog.gameObject.name);
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        dic.Add("type", id.ToString());
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/select", dic, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                // Only a confirmed selection is stored, so the next Init turns it back on.
                ApplicationData.Instance.SELECT_REWARDINT = id;
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// 兑换按钮点击
    /// </summary>
    void OnClickRedeem()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        // Redeems the set held in id, the one last turned on.
        dic.Add("tap", id.ToString());

        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Post, "tuixy/submit", dic, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                var json = JSON.Parse(responseText);
                var node = json["data"];
                // Status 1 opens the login, 2 says the fragments are not all collected, 3 shows
                // the reward view, 4 goes on to OnCloseCall and 5 shows the server's message; any
                // other status does nothing.
                switch ((int)node["status"])
                {
                    case 1:
                        NativeHelper.openWeiXinLogin();
                        break;
                    case 2:
                        MonoSingleton<DialogPanel>.Instance.showDialog("碎片还未集齐哦！");
                        break;
                    case 3:
                        showTrans.SetActive(true);
                        Singleton<ImageLoader>.Instance.LoadImage((string)node["url"], rewardImg, false);
                        // Sizes the reward image to its sprite's native pixel size.
                        rewardImg.SetNativeSize();
                        break;
                    case 4:
                        OnCloseCall();
                        break;
                    case 5:
                        MonoSingleton<DialogPanel>.Instance.showDialog((string)json["message"]);
                        break;                     
                    default:
                        break;
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// Sends three independent requests at once, with no order between their answers; only the
    /// ssubmit answer changes the screen.
    /// </summary>
    void OnCloseCall()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        dic.Add("type", "5");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", dic, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
            }
        });
        Dictionary<string, string> reportDic = new Dictionary<string, string>();
        reportDic.Add("uid", ApplicationData.Instance.UID);
        reportDic.Add("type", type.ToString());
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "adve/reported", reportDic, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
            }
        });


        Dictionary<string, string> submitDic = new Dictionary<string, string>();
        submitDic.Add("uid", ApplicationData.Instance.UID);
        submitDic.Add("tap", id.ToString());
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Post, "tuixy/ssubmit", submitDic, (apiRequest, isSuccess, responseText) =>
        {
            // No answer at all: nothing to parse. A refusal still carries its message.
            if (responseText == null)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
            var json = JSON.Parse(responseText);
            // On code 200 the success dialog opens and Init rebuilds the list from the server's
            // new state.
            if (json["code"] == 200)
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("兑换成功！");
                Init();
            }
            else
            {
                MonoSingleton<DialogPanel>.Instance.showDialog((string)json["message"]);
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// 关闭按钮
    /// </summary>
    void OnClickClose()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        // Hides the panel and broadcasts RefreshUI so other listeners can update.
        Singleton<EventManager>.Instance.Send("RefreshUI");
    }
    void OnCloseShow()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        showTrans.SetActive(false);
        // Closing the reward view reloads the list so it shows the state after the exchange.
        Init();
    }
}
