/*
 * Runs the main menu as a singleton. Awake loads level data from an embedded JSON string, caches
 * UI elements by path, wires button listeners and starts a looping tail swing. Each time the
 * object is enabled, two chained HTTP requests, a login by UID and then main info, fill
 * ApplicationData and redraw the counters and the selected monster. The RefreshUI and
 * RefreshPlayer events, registered in Start and removed in OnDestroy, redraw the same views from
 * ApplicationData without a request. Most click handlers open a panel, creating it from a prefab
 * on first use and reusing it later through MainManager.panelList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class UILogin : MonoSingleton<UILogin>
{
    public GameObject gamePanelObj;
    public GameObject shopPanelObj;
    GameObject rankPanelObj;
    GameObject levelPanelObj;
    GameObject signPanelObj;
    GameObject redBagPanelObj;
    GameObject getPanelObj;
    public GameObject dialogObj;
    public GameObject addPowerObj;
    Button startGameBtn, shopBtn, rankBtn, shareBtn, voiceBtn, signBtn, redBagBtn, getBtn, rewardBtn;
    Button addEnergyBtn;
    Image avatarImg, monsterImg;
    Text nameText, coinText, energyText, curLevelText, idText;
    public Sprite[] voiceiconList;
    Image voiceImage;
    public Sprite[] monsterTailSpriteList;
    public Sprite[] monsterSpriteList;
    public GameObject[] monsterList;
    Transform tailTrans;
    Transform monsterTrans;
    Image tailImage;
    public GameObject monster;
    void Awake()
    {
        // args is a field initializer, so it is already set when Awake runs.
        LevelConfig.Load(args);

        startGameBtn = transform.Find("middle/start").GetComponent<Button>();
        startGameBtn.onClick.AddListener(OnClickStartGame);

        shopBtn = transform.Find("bottom/shop").GetComponent<Button>();
        shopBtn.onClick.AddListener(OnClickShop);

        voiceBtn = transform.Find("bottom/voice").GetComponent<Button>();
        voiceBtn.onClick.AddListener(OnClickVoice);

        getBtn = transform.Find("bottom/get").GetComponent<Button>();
        getBtn.onClick.AddListener(OnClickGet);
        rewardBtn = transform.Find("bottom/reward").GetComponent<Button>();
        rewardBtn.onClick.AddListener(OnClickReward);
        rankBtn = transform.Find("bottom/rank").GetComponent<Button>();
        rankBtn.onClick.AddListener(OnClickRank);
        signBtn = transform.Find("bottom/sign").GetComponent<Button>();
        signBtn.onClick.AddListener(OnClickSign);
        rankPanelObj = transform.parent.Find("rankPanel").gameObject;
        signPanelObj = transform.parent.Find("signPanel").gameObject;
        coinText = transform.Find("top/coin/coin/count").GetComponent<Text>();
        energyText = transform.Find("top/power/power/count").GetComponent<Text>();
        addEnergyBtn= transform.Find("top/power/addBtn").GetComponent<Button>();
        addEnergyBtn.onClick.AddListener(OnClickAddEnergy);

        monsterImg = transform.Find("middle/monster").GetComponent<Image>();
        curLevelText = transform.Find("middle/monster/level/count").GetComponent<Text>();
        voiceImage = transform.Find("bottom/voice").GetComponent<Image>();
        tailImage = transform.Find("middle/monster/tail").GetComponent<Image>();
        tailTrans = transform.Find("middle/monster/tail");
        monsterTrans= transform.Find("middle/monster");
        // The tail swings to 30 degrees over one second and back; a loop count of -1 with Yoyo
        // repeats forever.
        tailTrans.DOLocalRotate(new Vector3(0, 0, 30), 1, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo);
    }

    void Start() {
        EventManager.Instance.Register("RefreshUI", OnRefreshUI);

        EventManager.Instance.Register("RefreshPlayer", OnRefreshPlayer);
    }

    private void OnEnable() {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", ApplicationData.Instance.UID);
        // The second request starts only after the login succeeds and uses the UID the server
        // returns, which replaces the stored one.
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "login/uid", param, (APIRequest apiRequest, bool isSuccess, string responseText) =>
        {
            if (isSuccess)
            {
                var jsonData = SimpleJSON.JSON.Parse(responseText)["data"];
                ApplicationData.Instance.UID = jsonData["uid"];
                Dictionary<string, string> param1 = new Dictionary<string, string>();
                param1.Add("uid", ApplicationData.Instance.UID);
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "game/main_info", param1, (APIRequest apiRequest1, bool isSuccess1, string responseText1) =>
                {
                    if (isSuccess1)
                    {
                        var jsonData1 = SimpleJSON.JSON.Parse(responseText1)["data"];
                        // Each value is read from the response's map_info node and cast to int
                        // before being stored.
                        ApplicationData.Instance.ENERGY = (int)jsonData1["map_info"]["muscle"];
                        ApplicationData.Instance.COIN = (int)jsonData1["map_info"]["gold"];
                        ApplicationData.Instance.CURRENT_LEVEL = (int)jsonData1["map_info"]["curr_level"];
                        ApplicationData.Instance.SELECT_MONSTERINT = (int)jsonData1["map_info"]["master_id"];
                        ApplicationData.Instance.maxCount = (int)jsonData1["count_map"];

                        // SELECT_MONSTERINT indexes monsterSpriteList, monsterList and
                        // monsterTailSpriteList, so it must be valid for all three arrays.
                        monsterImg.sprite = monsterSpriteList[ApplicationData.Instance.SELECT_MONSTERINT];

                        // The monster model is replaced only when the holder has more than two
                        // children: child index 2 is destroyed and a new one spawned at a fixed
                        // scale and z of -1. Otherwise only the sprite and tail change and monster
                        // keeps its old value.
                        if (monsterTrans.childCount > 2)
                        {
                            Destroy(monsterTrans.GetChild(2).gameObject);
                            monster = Instantiate(monsterList[ApplicationData.Instance.SELECT_MONSTERINT], monsterTrans);
                            monster.transform.localScale = new Vector3(144, 153, 1);
                            monster.transform.localPosition = new Vector3(0, 0, -1);
                        }
                        tailImage.sprite = monsterTailSpriteList[ApplicationData.Instance.SELECT_MONSTERINT];
                        tailImage.SetNativeSize();

                        // Energy, coin and passed-level texts use the same formats as OnRefreshUI.
                        energyText.text = "体力 x " + ApplicationData.Instance.ENERGY.ToString();


                        coinText.text = ApplicationData.Instance.COIN.ToString();


                        curLevelText.text = "已过：" + ApplicationData.Instance.CURRENT_LEVEL.ToString() + "关";


                    }
                    else
                    {
                        // On a failed request only an error is logged; the displayed values stay
                        // as they were.
                        Debug.LogError("APIRquest Error");
                    }
                });
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// Redraws the three counters from ApplicationData; the event arguments are ignored.
    /// </summary>
    void OnRefreshUI(params object[] param) {
        energyText.text = "体力 x " + ApplicationData.Instance.ENERGY.ToString();
      
        coinText.text = ApplicationData.Instance.COIN.ToString();
        

        curLevelText.text = "已过：" + ApplicationData.Instance.CURRENT_LEVEL.ToString() + "关";
    }

    /// <summary>
    /// Repeats the monster part of the main info callback for a newly selected monster.
    /// </summary>
    void OnRefreshPlayer(params object[] param) {
        monsterImg.sprite = monsterSpriteList[ApplicationData.Instance.SELECT_MONSTERINT];
        if (monsterTrans.childCount>2)
        {
            Destroy(monsterTrans.GetChild(2).gameObject);
            monster = Instantiate(monsterList[ApplicationData.Instance.SELECT_MONSTERINT], monsterTrans);
            monster.transform.localScale = new Vector3(144, 153, 1);
            monster.transform.localPosition = new Vector3(0, 0, -1);
        }
        tailImage.sprite = monsterTailSpriteList[ApplicationData.Instance.SELECT_MONSTERINT];
        tailImage.SetNativeSize();
    }

    /// <summary>
    /// Removes the same callbacks Start registered, so EventManager stops holding them after this
    /// object is gone.
    /// </summary>
    void OnDestroy() {
        EventManager.Instance.UnRegister("RefreshUI", OnRefreshUI);
        EventManager.Instance.UnRegister("RefreshPlayer", OnRefreshPlayer);
    }
     string args = "{\"code\":200,\"message\":\"success\",\"data\":[{\"id\":118,\"level\":1,\"end_time\":40,\"tip_gold\":0,\"tip_gold_x\":1,\"map_str_turn\":\"4-2,4-3,4-4,4-5\",\"map_path_turn\":[\"4-2,4-3,4-4,4-5\"],\"map_start_point\":\"4-2\"}]}";
    /// <summary>
    /// The menu hides itself first; the chosen panel is then moved to the last sibling so it draws
    /// on top.
    /// </summary>
    void OnClickStartGame() {
        AudioManager.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        // While isFirstLogin is 0 the game opens directly at level 1 with the guide; setting it to
        // 1 afterwards sends every later press to the level panel.
        if (ApplicationData.Instance.isFirstLogin == 0)
        {
            if (!MainManager.Instance.panelList.ContainsKey("gamePanel"))
            {
                // A panel made by Instantiate is named with a "(Clone)" suffix, which is how the
                // else branch finds it again. The key used here must match the one checked above.
                MainManager.Instance.panelList["gamePanel"] = Instantiate(Resources.Load<GameObject>("Prefabs/gamePanel"), transform.parent);

            }
            else
            {
                MainManager.Instance.panelList["gamePanel"] = transform.parent.Find("gamePanel(Clone)").gameObject;
            }

            gamePanelObj = MainManager.Instance.panelList["gamePanel"];
            gamePanelObj.SetActive(true);
            gamePanelObj.transform.SetAsLastSibling();
            UIGame.Instance.Init(1, ApplicationData.Instance.SELECT_MONSTERINT, -1);
            UIGame.Instance.OnGuide();
            ApplicationData.Instance.isFirstLogin = 1;
        }
        else
        {
            if (!MainManager.Instance.panelList.ContainsKey("levelPanelObj"))
            {
                MainManager.Instance.panelList["levelPanelObj"] = Instantiate(Resources.Load<GameObject>("Prefabs/levelPanel"), transform.parent);

            }
            else
            {
                MainManager.Instance.panelList["levelPanelObj"] = transform.parent.Find("levelPanel(Clone)").gameObject;
            }
            levelPanelObj = MainManager.Instance.panelList["levelPanelObj"];
            levelPanelObj.SetActive(true);
            levelPanelObj.transform.SetAsLastSibling();
        }
    }

    void OnClickReward()
    {
        // The model's local position is reset from z -1 to the origin before the panel opens; the
        // shop, sign, energy and get handlers do the same.
        monster.transform.localPosition = Vector3.zero;
        AudioManager.Instance.PlayEffectAudio("click");
        transform.parent.Find("showRewardPanel").gameObject.SetActive(true);
        transform.parent.Find("showRewardPanel").SetAsLastSibling();
        ShowRewardPanel.Instance.Init();
    }
    void OnClickShop() {
        AudioManager.Instance.PlayEffectAudio("click");
        monster.transform.localPosition = Vector3.zero;
        if (!MainManager.Instance.panelList.ContainsKey("shopPanelObj"))
        {
            MainManager.Instance.panelList["shopPanelObj"] = Instantiate(Resources.Load<GameObject>("Prefabs/shopPanel"), transform.parent);

        }
        else
        {
            MainManager.Instance.panelList["shopPanelObj"] = transform.parent.Find("shopPanel(Clone)").gameObject;
        }

        shopPanelObj = MainManager.Instance.panelList["shopPanelObj"];
        shopPanelObj.SetActive(true);
        shopPanelObj.transform.SetAsLastSibling();
        shopPanel.Instance.Init(null);
    }
    /// <summary>
    /// The rank and sign panels were found in Awake as siblings, so they are shown without being
    /// created.
    /// </summary>
    void OnClickRank() {
        rankPanelObj.SetActive(true);
        rankPanelObj.transform.SetAsLastSibling();
        RankPanel.Instance.Init(null);
    }
    void OnClickShare() {

    }
    void OnClickVoice() {
        // OpenVoice runs first, and the icon then follows the resulting isPlay: sprite 0 while
        // sound plays, sprite 1 otherwise.
        AudioManager.Instance.OpenVoice();
        if (AudioManager.Instance.isPlay)
        {
            voiceImage.sprite = voiceiconList[0];
        }
        else
        {
            voiceImage.sprite = voiceiconList[1];
        }
    }
    void OnClickSign() {
        monster.transform.localPosition = Vector3.zero;
        signPanelObj.SetActive(true);
        signPanelObj.transform.SetAsLastSibling();
        SignPanel.Instance.Init(null);
    }
    void OnClickRedBag() {
        monster.transform.localPosition = Vector3.zero;
        redBagPanelObj.SetActive(true);
        redBagPanelObj.transform.SetAsLastSibling();
        RedBagPanel.Instance.Init(0, 0);
    }
    public void OnClickAddEnergy()
    {
        monster.transform.localPosition = Vector3.zero;
        AudioManager.Instance.PlayEffectAudio("click");
        // Same create-or-find pattern as the shop, under the key "addPowerPanel".
        if (!MainManager.Instance.panelList.ContainsKey("addPowerPanel"))
        {
            MainManager.Instance.panelList["addPowerPanel"] = Instantiate(Resources.Load<GameObject>("Prefabs/addPowerPanel"), transform.parent);

        }
        else
        {
            MainManager.Instance.panelList["addPowerPanel"] = transform.parent.Find("addPowerPanel(Clone)").gameObject;
        }

        addPowerObj = MainManager.Instance.panelList["addPowerPanel"];
        addPowerObj.SetActive(true);
        addPowerObj.transform.SetAsLastSibling();
        AddPowerPanel.Instance.Init(0);
    }
   
    void OnClickGet()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        monster.transform.localPosition = Vector3.zero;
        // Unlike the other panels, the get panel is tracked in its own field rather than in
        // panelList; later presses look it up again by its clone name.
        if (getPanelObj==null)
        {
            getPanelObj = Instantiate(Resources.Load<GameObject>("Prefabs/getPanel"), transform.parent);


        }
        else
        {
            getPanelObj = transform.parent.Find("getPanel(Clone)").gameObject;
        }
        getPanelObj.SetActive(true);
        getPanelObj.transform.SetAsLastSibling();
        GetPanel.Instance.Init(null);
    }
}
