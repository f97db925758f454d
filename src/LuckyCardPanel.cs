/*
 * Runs a card-flip prize panel with two rows of three cards: a free row, and a video row whose
 * flip also sends video and report requests. Init is called from OnEnable and turns every card
 * face-down and rebinds its button. A click goes through freeCardStartTurn or videoCardStartTurn,
 * which refuse while an animation runs or once that row has an open card. An accepted click
 * requests prize data, writes the won prize into the clicked card and the overlay and the other
 * two prizes into the rest of the row, and starts showReward, which flips the card, shows the
 * overlay, flies it to the reward button and reveals the rest of the row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using SimpleJSON;
using BestHTTP;

/// <summary>
/// Cards are looked up by transform.Find with their own names, so free cards must be direct
/// children named 1 to 3 and video cards 4 to 6; showReward also int.Parses those names.
/// </summary>
public class LuckyCardPanel : MonoSingleton<LuckyCardPanel>
{
    
    private Button closeBtn;
    /// <summary>
    /// Assigned in the Inspector; Init and the start-turn methods index 0 to 2, so the array needs
    /// at least three cards, each with a Button and a cardState.
    /// </summary>
    public GameObject[] freeCardList;
    /// <summary>
    /// Video row counterpart of freeCardList with the same three-card need; these cards carry an
    /// extra child 2 that showReward also flips.
    /// </summary>
    public GameObject[] videoCardLiat;
    /// <summary>
    /// True while showReward flips the chosen card and shows the overlay; both start-turn methods
    /// ignore clicks while it is set.
    /// </summary>
    private bool isActive = false;
    /// <summary>
    /// Both light transforms spin without stop in Update.
    /// </summary>
    private Transform light;
    private Transform light1;
    private Transform star1;
    private Transform star2;
    /// <summary>
    /// Overlay showing the won prize's title and description, grown and faded in by showReward.
    /// </summary>
    private Transform showTrans;
    /// <summary>
    /// Image overlay with the won prize icon that flies toward rewardTrans after the win is shown.
    /// </summary>
    private Transform showRedTrans;
    private Transform rewardTrans;
    private Transform flowerTrans;
    
    private Button rewardBtn;
    private int type;
    /// <summary>
    /// Caches child paths once; a missing path makes Find return null and the next GetComponent
    /// call throw. The star tweens loop forever (-1) in yoyo mode, pulsing alpha and scale between
    /// their starting values and 1.
    /// </summary>
    void Awake()
    {
        closeBtn = transform.Find("close").GetComponent<Button>();
        flowerTrans = transform.Find("title/flower");
        light = transform.Find("light");
        light1 = transform.Find("show/light");
        showRedTrans = transform.Find("showRed");
        star1 = transform.Find("show/star1");
        star2 = transform.Find("show/star2");
        showTrans = transform.Find("show");
        rewardTrans = transform.Find("reward");
        rewardBtn = transform.Find("reward").GetComponent<Button>();
        star1.GetComponent<Image>().DOFade(1, 1).SetLoops(-1,LoopType.Yoyo);
        star2.GetComponent<Image>().DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);
        star1.DOScale(Vector3.one, 1).SetLoops(-1, LoopType.Yoyo);
        star2.DOScale(Vector3.one, 1).SetLoops(-1, LoopType.Yoyo);
        closeBtn.onClick.AddListener(OnClickClose);
        rewardBtn.onClick.AddListener(OnClickReward);
    }

    // Update is called once per frame
    void Update()
    {
        // Turns both lights 60 degrees per second about z; multiplying by deltaTime keeps the
        // speed the same at any frame rate.
        light.Rotate(new Vector3(0,0,-Time.deltaTime * 60));
        light1.Rotate(new Vector3(0, 0, -Time.deltaTime * 60));
    }

    /// <summary>
    /// Runs on every activation, so closing with OnClickClose and reopening resets all six cards.
    /// </summary>
    private void OnEnable()
    {
        Init();
    }

    public void Init()
    {
        isActive = false;
        // Started by name; showFlower ends at scale 0 and alpha 1, so each later Init grows the
        // flower from nothing.
        StartCoroutine("showFlower");
        for (int i = 0; i < 3; i++)
        {
            // Child 0 is the front holding the prize; at 90 degrees about y it is edge-on and
            // unseen, while child 1, the back, faces the viewer.
            freeCardList[i].transform.GetChild(0).localEulerAngles = new Vector3(0, 90, 0);
            freeCardList[i].transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 0);
            freeCardList[i].GetComponent<cardState>().state = CardState.unopen;
            Button handbtn = freeCardList[i].GetComponent<Button>();
            // Clearing first keeps repeated Init calls from stacking listeners on one button,
            // which would start several flips per click.
            handbtn.onClick.RemoveAllListeners();
            // handbtn is declared inside the loop body, so each delegate captures its own button
            // rather than the last one.
            handbtn.onClick.AddListener(delegate ()
            {
                print(handbtn.gameObject.name);
                freeCardStartTurn(handbtn.gameObject);
            });
        }
        for (int i = 0; i < 3; i++)
        {
            freeCardList[i].transform.localEulerAngles = new Vector3(0, 0, 0);
            videoCardLiat[i].transform.GetChild(0).localEulerAngles = new Vector3(0, 90, 0);
            videoCardLiat[i].transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 0);
            videoCardLiat[i].GetComponent<cardState>().state = CardState.unopen;
            Button handbtn = videoCardLiat[i].GetComponent<Button>();
            handbtn.onClick.RemoveAllListeners();
            handbtn.onClick.AddListener(delegate ()
            {
                videoCardStartTurn(handbtn.gameObject);
            });
        }
    }

    /// <summary>
    /// Entry for a video card click: ignored during an animation, and a dialog is shown instead if
    /// any video card is already open, so the row can be won once per Init. Otherwise OnCloseCall
    /// sends the requests and starts the flip.
    /// </summary>
    private void videoCardStartTurn(GameObject obj)
    {
        if (isActive)
            return;
        for (int i = 0; i < 3; i++)
        {
            if (videoCardLiat[i].GetComponent<cardState>().state == CardState.open)
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("已经翻过啦！");
                return;
            }
        }
        OnCloseCall(obj);
    }
    /// <summary>
    /// Free row counterpart of videoCardStartTurn with the same two guards; it sends the prize
    /// request itself.
    /// </summary>
    private void freeCardStartTurn(GameObject obj)
    {
        if (isActive)
            return;
        for (int i = 0; i < 3; i++)
        {
            if (freeCardList[i].GetComponent<cardState>().state == CardState.open)
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("已经翻过啦！");
                return;
            }
        }
        // In the response, data.kill is the prize put on the clicked card and overlay, and
        // data.other[0] and [1] fill the other two cards of the row.
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // The callback runs when the response arrives, while showReward starts right after Send,
        // so the flip can begin before icons and texts are filled in. On failure only an error is
        // logged; the card still flips and stays open.
        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/go", postParams, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                var node = JSON.Parse(responseText)["data"];
                var trans = obj.transform.GetChild(0);
                Singleton<ImageLoader>.Instance.LoadImage(node["kill"]["icon"], trans.GetChild(0).GetComponent<Image>());
                trans.GetChild(1).GetComponent<Text>().text = node["kill"]["title"];
                trans.GetChild(2).GetComponent<Text>().text = node["kill"]["desc"];
                Singleton<ImageLoader>.Instance.LoadImage(node["kill"]["icon"], showRedTrans.GetComponent<Image>());
                showTrans.Find("title").GetComponent<Text>().text = node["kill"]["title"];
                showTrans.Find("des").GetComponent<Text>().text = node["kill"]["desc"];
                // Other prizes go to the remaining cards in ascending name order: for a click on
                // 2, card 1 gets other[0] and card 3 gets other[1].
                switch (obj.name)
                {
                    case "1":
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][0]["icon"], transform.Find("2").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("2").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][0]["title"];
                        transform.Find("2").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][0]["desc"];
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][1]["icon"], transform.Find("3").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("3").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][1]["title"];
                        transform.Find("3").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][1]["desc"];
                        break;
                    case "2":
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][0]["icon"], transform.Find("1").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("1").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][0]["title"];
                        transform.Find("1").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][0]["desc"];
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][1]["icon"], transform.Find("3").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("3").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][1]["title"];
                        transform.Find("3").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][1]["desc"];
                        break;
                    case "3":
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][0]["icon"], transform.Find("1").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("1").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][0]["title"];
                        transform.Find("1").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][0]["desc"];
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][1]["icon"], transform.Find("2").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("2").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][1]["title"];
                        transform.Find("2").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][1]["desc"];
                        break;
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
        StartCoroutine(showReward(obj));
        // Marking the card open blocks any further free flip, because freeCardStartTurn refuses
        // when any free card is open.
        obj.GetComponent<cardState>().state = CardState.open;
    }

    /// <summary>
    /// Handles an accepted video card: sends the video/in and adve/reported requests, whose results
    /// are only logged on failure, then requests the prize and animates as freeCardStartTurn does,
    /// for cards 4 to 6.
    /// </summary>
    private void OnCloseCall(GameObject obj)
    {
        Dictionary<string, string> videoParams = new Dictionary<string, string>();
        videoParams.Add("uid", Singleton<ApplicationData>.Instance.UID);
        videoParams.Add("type", "3");
        APIRequest.Create("").Send(HTTPMethods.Get, "video/in", videoParams, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
            }
        });

        Dictionary<string, string> reportParams = new Dictionary<string, string>();
        reportParams.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // type is never assigned, so this sends the field's default of 0.
        reportParams.Add("type", type.ToString());
        APIRequest.Create("").Send(HTTPMethods.Get, "adve/reported", reportParams, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
            }
        });

        Dictionary<string, string> prizeParams = new Dictionary<string, string>();
        prizeParams.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // This request is sent with videoParams, which carries both uid and type.
        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/go", videoParams, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                var node = JSON.Parse(responseText)["data"];
                var trans = obj.transform.GetChild(0);
                Singleton<ImageLoader>.Instance.LoadImage(node["kill"]["icon"], trans.GetChild(0).GetComponent<Image>());
                trans.GetChild(1).GetComponent<Text>().text = node["kill"]["title"];
                trans.GetChild(2).GetComponent<Text>().text = node["kill"]["desc"];
                Singleton<ImageLoader>.Instance.LoadImage(node["kill"]["icon"], showRedTrans.GetComponent<Image>());
                showTrans.Find("title").GetComponent<Text>().text = node["kill"]["title"];
                showTrans.Find("des").GetComponent<Text>().text = node["kill"]["desc"];
                // Same placement rule as the free row: for a click on 6, card 4 gets other[0] and
                // card 5 gets other[1].
                switch (obj.name)
                {
                    case "4":
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][0]["icon"], transform.Find("5").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("5").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][0]["title"];
                        transform.Find("5").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][0]["desc"];
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][1]["icon"], transform.Find("6").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("6").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][1]["title"];
                        transform.Find("6").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][1]["desc"];
                        break;
                    case "5":
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][0]["icon"], transform.Find("4").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("4").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][0]["title"];
                        transform.Find("4").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][0]["desc"];
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][1]["icon"], transform.Find("6").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("6").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][1]["title"];
                        transform.Find("6").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][1]["desc"];
                        break;
                    case "6":
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][0]["icon"], transform.Find("4").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("4").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][0]["title"];
                        transform.Find("4").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][0]["desc"];
                        Singleton<ImageLoader>.Instance.LoadImage(node["other"][1]["icon"], transform.Find("5").GetChild(0).GetChild(0).GetComponent<Image>());
                        transform.Find("5").GetChild(0).GetChild(1).GetComponent<Text>().text = node["other"][1]["title"];
                        transform.Find("5").GetChild(0).GetChild(2).GetComponent<Text>().text = node["other"][1]["desc"];
                        break;
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
        // As in the free path, the flip starts without waiting for the response; marking the card
        // open then blocks further video flips until Init runs again.
        StartCoroutine(showReward(obj));
        obj.GetComponent<cardState>().state = CardState.open;
    }

    /// <summary>
    /// Broadcasts RefreshUI through EventManager, then deactivates the panel; reactivating it later
    /// runs OnEnable and so Init.
    /// </summary>
    private void OnClickClose()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        Singleton<EventManager>.Instance.Send("RefreshUI");
        gameObject.SetActive(false);
    }

    private void OnClickReward()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        // SetAsLastSibling moves the reward panel to the end of its parent's children, which Unity
        // UI draws last, so it shows above this panel; its Init runs after it is active.
        transform.parent.Find("showRewardPanel").gameObject.SetActive(true);
        transform.parent.Find("showRewardPanel").SetAsLastSibling();
        MonoSingleton<ShowRewardPanel>.Instance.Init();
    }

    /// <summary>
    /// Timeline: the back turns edge-on by 0.3 s, the front turns in by 0.6 s, the overlay grows by
    /// 1.1 s and holds until 2.1 s, then shrinks and flies off while isActive clears, and the row's
    /// other two cards turn over from 2.6 s to 3.2 s.
    /// </summary>
    IEnumerator showReward(GameObject obj)
    {
        isActive = true;
        obj.transform.GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
        // Names above 3 are video cards, whose extra child 2 turns with the back; a name that is
        // not a number makes int.Parse throw.
        if(int.Parse(obj.name) > 3)
            obj.transform.GetChild(2).DORotate(new Vector3(0, 90, 0), 0.3f);
        yield return new WaitForSeconds(0.3f);
        if (int.Parse(obj.name) > 3)
        {
            // Snapping child 2 to 270 and turning on to 360 keeps it turning the same way, so it
            // swings in from the other edge instead of reversing.
            obj.transform.GetChild(2).DORotate(new Vector3(0, 270, 0), 0);
            obj.transform.GetChild(2).DORotate(new Vector3(0, 360, 0), 0.3f);
        }

        obj.transform.GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
        yield return new WaitForSeconds(0.3f);
        showTrans.DOScale(Vector3.one, 0.5f);
        showTrans.GetComponent<Image>().DOFade(0.7f, 0.5f);
        showRedTrans.GetComponent<Image>().DOFade(1, 0.5f);
        showRedTrans.DOScale(Vector3.one, 0.5f);
        // Waiting 1.5 s from the start of the 0.5 s grow keeps the overlay fully shown for about 1
        // s.
        yield return new WaitForSeconds(1.5f);
        showTrans.DOScale(Vector3.zero, 0.2f);
        showRedTrans.DOScale(Vector3.zero, 0.5f);
        // rewardTrans and showRedTrans are both direct children of this panel, so the reward's
        // local position is a valid target. After the fly both overlays fade out and showRed snaps
        // back to the centre for the next win.
        showRedTrans.DOLocalMove(rewardTrans.localPosition, 0.5f).OnComplete(() =>
        {
            showTrans.GetComponent<Image>().DOFade(0, 0.5f);
            showRedTrans.GetComponent<Image>().DOFade(0, 0.5f);
            showRedTrans.DOLocalMove(Vector3.zero, 0);
        });
        // Cleared before the rest of the row is revealed, so clicks are accepted again during that
        // reveal; the open card still blocks its own row, but a card in the other row can start.
        isActive = false;
        switch(obj.name)
        {
            // Each case reveals the two unchosen cards of the same row: backs turn edge-on, then
            // fronts turn in 0.3 s later.
            case "1":
                yield return new WaitForSeconds(0.5f);
                transform.Find("2").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("3").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                yield return new WaitForSeconds(0.3f);
                transform.Find("2").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                transform.Find("3").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                break;
            case "2":
                yield return new WaitForSeconds(0.5f);
                transform.Find("3").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("1").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                yield return new WaitForSeconds(0.3f);
                transform.Find("3").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                transform.Find("1").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                break;
            case "3":
                yield return new WaitForSeconds(0.5f);
                transform.Find("2").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("1").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                yield return new WaitForSeconds(0.3f);
                transform.Find("2").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                transform.Find("1").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                break;
            // Video cases also turn child 2 away and bring it back through 270 to 360, matching
            // the chosen card's flip.
            case "4":
                yield return new WaitForSeconds(0.5f);
                transform.Find("5").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("6").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("5").GetChild(2).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("6").GetChild(2).DORotate(new Vector3(0, 90, 0), 0.3f);
                yield return new WaitForSeconds(0.3f);
                transform.Find("5").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                transform.Find("6").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                transform.Find("5").GetChild(2).DORotate(new Vector3(0, 270, 0), 0);
                transform.Find("6").GetChild(2).DORotate(new Vector3(0, 270, 0), 0);
                transform.Find("5").GetChild(2).DORotate(new Vector3(0, 360, 0), 0.3f);
                transform.Find("6").GetChild(2).DORotate(new Vector3(0, 360, 0), 0.3f);
                break;
            case "5":
                yield return new WaitForSeconds(0.5f);
                transform.Find("4").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("6").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("4").GetChild(2).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("6").GetChild(2).DORotate(new Vector3(0, 90, 0), 0.3f);
                yield return new WaitForSeconds(0.3f);
                transform.Find("4").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                transform.Find("6").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                transform.Find("4").GetChild(2).DORotate(new Vector3(0, 270, 0), 0);
                transform.Find("6").GetChild(2).DORotate(new Vector3(0, 270, 0), 0);
                transform.Find("4").GetChild(2).DORotate(new Vector3(0, 360, 0), 0.3f);
                transform.Find("6").GetChild(2).DORotate(new Vector3(0, 360, 0), 0.3f);
                break;
            case "6":
                yield return new WaitForSeconds(0.5f);
                transform.Find("4").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("5").GetChild(1).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("4").GetChild(2).DORotate(new Vector3(0, 90, 0), 0.3f);
                transform.Find("5").GetChild(2).DORotate(new Vector3(0, 90, 0), 0.3f);
                yield return new WaitForSeconds(0.3f);
                transform.Find("4").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                transform.Find("5").GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
                transform.Find("4").GetChild(2).DORotate(new Vector3(0, 270, 0), 0);
                transform.Find("5").GetChild(2).DORotate(new Vector3(0, 270, 0), 0);
                transform.Find("4").GetChild(2).DORotate(new Vector3(0, 360, 0), 0.3f);
                transform.Find("5").GetChild(2).DORotate(new Vector3(0, 360, 0), 0.3f);
                break;
        }
       
    }

    /// <summary>
    /// Grows to 1.2 over 0.5 s; the 0.2 s fade starts at 0.4 s, overlapping the last 0.1 s of the
    /// grow. On completion it snaps to scale 0 and alpha 1, hidden by size, so the next run grows
    /// it from nothing.
    /// </summary>
    private IEnumerator showFlower()
    {
        flowerTrans.DOScale(1.2f, 0.5f);
        yield return new WaitForSeconds(0.4f);
        flowerTrans.GetComponent<Image>().DOFade(0f, 0.2f).OnComplete(() =>
        {
            flowerTrans.DOScale(0, 0);
            flowerTrans.GetComponent<Image>().DOFade(1f, 0);
        }); 
    }
}
