/*
 * Shows a scrollable, paged list of levels whose route data is fetched from the server 20 at a
 * time, and starts a chosen level. GetLevelList requests a page, and LoadData and readInfo append
 * its routes to dataList while LevelConfig is filled from the same response. UIWarpContent then
 * calls InitLevelItem for each visible cell to draw that level's grid and its state relative to
 * CURRENT_LEVEL. Scrolling to the end requests the next page, guarded by isLoading and allOver.
 * Clicking a reachable level spends one energy, reports it to the server, opens the game panel and
 * hides this one.
 */
using System.Collections.Generic;
using BestHTTP;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelPanel : MonoSingleton<LevelPanel>
{
    private GameObject warpContentObj;
    private GameObject dialogObj;
    private UIWarpContent warpContent;
    private RoadInfo roadInfo;
    private Button closeBtn;
    public GameObject gamePanelObj;
    private List<LoadItem> itemList = new List<LoadItem>();
    /// <summary>
    /// Route data indexed by level position from 0; pages are appended in response order, so
    /// InitLevelItem's dataList[num] matches the cell index.
    /// </summary>
    private List<RoadInfo> dataList = new List<RoadInfo>();
    /// <summary>
    /// Grid width: cells are row-major with 6 columns, so position (h, v) maps to child (h-1)*6 +
    /// (v-1); for example h=2, v=3 gives child 8.
    /// </summary>
    int MAX_SIZE = 6;
    public GameObject addPowerObj;
    int currentPage = 0;
    /// <summary>
    /// True once the last page has arrived; it stops scroll-triggered loads.
    /// </summary>
    bool allOver = false;
    private Text energyText;
    private Text hasFinishedText;
    private Text pagetext;
    private Button addEnergyBtn;
    void Awake()
    {
        warpContentObj = transform.Find("middle/Grid/ViewPort").gameObject;
        contentTrans = transform.Find("middle/Grid/ViewPort/Content").GetComponent<RectTransform>();
        closeBtn = transform.Find("top/close").GetComponent<Button>();
        closeBtn.onClick.AddListener(OnCloseClick);
        energyText = transform.Find("top/power/power/count").GetComponent<Text>();
        hasFinishedText = transform.Find("middle/Grid/hasFinish/Text").GetComponent<Text>();
        pagetext = transform.Find("top/title/Text").GetComponent<Text>();
        addEnergyBtn = transform.Find("top/power/addBtn").GetComponent<Button>();
        // Reuses the add-energy panel registered in MainManager.panelList if there is one,
        // otherwise instantiates it from Resources; either way it is brought to the front and
        // initialised.
        addEnergyBtn.onClick.AddListener(()=> {
            Singleton<AudioManager>.Instance.PlayEffectAudio("click");
            if(!MainManager.Instance.panelList.ContainsKey("addPowerPanel"))
            {
                MainManager.Instance.panelList["addPowerPanel"] = Instantiate(Resources.Load<GameObject>("Prefabs/addPowerPanel"), this.transform.parent);
            }else
            {
                // Found by the "(Clone)" name Unity gives instantiated objects, under the same
                // parent it was created in.
                MainManager.Instance.panelList["addPowerPanel"] = this.transform.parent.Find("addPowerPanel(Clone)").gameObject;
            }
            addPowerObj = MainManager.Instance.panelList["addPowerPanel"];
            addPowerObj.SetActive(true);
            addPowerObj.transform.SetAsLastSibling();
            AddPowerPanel.Instance.Init(0);
        });
    }

    // Start is called before the first frame update
    void Start()
    {
        // Registered in Start rather than OnEnable, so the handlers persist while the panel is
        // hidden until OnDestroy.
        EventManager.Instance.Register("RefreshUI", OnRefreshUI);
        EventManager.Instance.Register("RefreshPlayer", OnRefreshPlayer);
    }

        void OnRefreshUI(params object[] param)
    {
        energyText.text = "体力 x " + ApplicationData.Instance.ENERGY;
        // Shows finished levels against maxCount, the total read from ApplicationData on a
        // page-one load.
        hasFinishedText.text = "已完成： "+ApplicationData.Instance.CURRENT_LEVEL+"/" + maxCount;
    }
    void OnRefreshPlayer(params object[] param)
    {
        energyText.text = "体力 x " + ApplicationData.Instance.ENERGY;
    }
    void OnEnable()
    {
        // Every time the panel is shown, the list reloads from page one, discarding earlier data.
        GetLevelList();
    }
    void OnDestroy()
    {
        EventManager.Instance.UnRegister("RefreshUI", OnRefreshUI);
        EventManager.Instance.UnRegister("RefreshPlayer", OnRefreshPlayer);
    }


    void LoadData(string args)
    {
        var t = JSON.Parse(args);
        var jsonNode = t["data"];
        for (int k = 0; k < jsonNode.Count; k++)
        {
            if (jsonNode[0] != null)
            {
                RoadInfo data = readInfo(jsonNode[k]);
                dataList.Add(data);
            }
        }
    }

    public RoadInfo readInfo(JSONNode jsonNode)
    {
        if (jsonNode == null) return null;
        RoadInfo tmp = new RoadInfo();
        // map_str_turn is a comma-separated list of "h-v" pairs; ToString keeps the JSON quotes,
        // which are stripped first. "1-1,1-2,2-2" yields three PosInfo entries; a pair without "-"
        // or with non-numbers throws.
        string[] posArr = jsonNode["map_str_turn"].ToString().Replace("\"", "").Split(',');
        foreach (var pos in posArr)
        {
            string[] posPart = pos.Split('-');
            PosInfo posInfo = new PosInfo();
            posInfo.h = int.Parse(posPart[0]);
            posInfo.v = int.Parse(posPart[1]);
            tmp.posList.Add(posInfo);
        }
        // The correct path comes only from the first entry of map_path_turn, in the same "h-v"
        // format.
        string[] correctPathArr = jsonNode["map_path_turn"][0].ToString().Replace("\"", "").Split(',');
        foreach (var pos in correctPathArr)
        {
            string[] posPart = pos.Split('-');
            PosInfo posInfo = new PosInfo();
            posInfo.h = int.Parse(posPart[0]);
            posInfo.v = int.Parse(posPart[1]);
            tmp.correctPath.Add(posInfo);
        }
        return tmp;
    }
    /// <summary>
    /// maxCount is the total level count; currentCount is how many levels have been loaded so far.
    /// </summary>
    int maxCount = 0;
    int currentCount = 0;
    /// <summary>
    /// UIWarpContent callback with a cell object and its level index; cells are recycled, so every
    /// call resets all three state objects and the click handler.
    /// </summary>
    public void InitLevelItem(GameObject item, int num)
    {
        if (num >= maxCount) return;
        GameObject loadObj = item.transform.Find("load").gameObject;
        GameObject userObj = item.transform.Find("play").gameObject;
        GameObject lockObj = item.transform.Find("lock").gameObject;
        // With CURRENT_LEVEL 3, levels 0–2 show their route, level 3 shows play, and level 4 and
        // above are locked.
        if (num < ApplicationData.Instance.CURRENT_LEVEL)
        {
            loadObj.SetActive(true);
            userObj.SetActive(false);
            lockObj.SetActive(false);
        }else if(num == ApplicationData.Instance.CURRENT_LEVEL)
        {
            loadObj.SetActive(false);
            userObj.SetActive(true);
            lockObj.SetActive(false);
        }else
        {
            loadObj.SetActive(false);
            userObj.SetActive(false);
            lockObj.SetActive(true);
        }
        // The index is stored in the name so the click handler reads the cell's current level
        // rather than a stale captured value.
        item.name = num.ToString();
        Button btn = item.GetComponent<Button>();
        // Without this, a recycled cell would pile up one handler per reuse.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            Singleton<AudioManager>.Instance.PlayEffectAudio("click");
            if (int.Parse(item.name) > ApplicationData.Instance.CURRENT_LEVEL) return;
            if(ApplicationData.Instance.ENERGY <= 0)
            {
                if (!MainManager.Instance.panelList.ContainsKey("addPowerPanel"))
                {
                    MainManager.Instance.panelList["addPowerPanel"] = Instantiate(Resources.Load<GameObject>("Prefabs/addPowerPanel"), this.transform.parent);
                }
                else
                {
                    MainManager.Instance.panelList["addPowerPanel"] = this.transform.parent.Find("addPowerPanel(Clone)").gameObject;
                }
                addPowerObj = MainManager.Instance.panelList["addPowerPanel"];
                addPowerObj.SetActive(true);
                addPowerObj.transform.SetAsLastSibling();
                AddPowerPanel.Instance.Init(0);
                DialogPanel.Instance.showDialog("体力不够啦！");
                return;
            }
            // Energy is decremented locally right away; the server call below is not awaited and
            // its success branch does nothing.
            ApplicationData.Instance.ENERGY--;

            Dictionary<string, string> body = new Dictionary<string, string>();
            body.Add("uid", ApplicationData.Instance.UID);
            body.Add("type", "muscle");
            body.Add("num", "1");
            print("111");
            APIRequest.Create("").Send(HTTPMethods.Post, "game/set_dec", body, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                if (isSuccess)
                {
                    
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });

            if (!MainManager.Instance.panelList.ContainsKey("gamePanel"))
            {
                MainManager.Instance.panelList["gamePanel"] = Instantiate(Resources.Load<GameObject>("Prefabs/gamePanel"), this.transform.parent);
            }
            else
            {
                MainManager.Instance.panelList["gamePanel"] = this.transform.parent.Find("gamePanel(Clone)").gameObject;
            }
            gamePanelObj = MainManager.Instance.panelList["gamePanel"];
            // Level keys in LevelConfig.levelDic start at 1, so cell index 0 opens level 1;
            // TimeInterVal is set before Init.
            UIGame.Instance.TimeInterVal = LevelConfig.levelDic[int.Parse(item.name) + 1].timeList;
            UIGame.Instance.Init(int.Parse(item.name) + 1, ApplicationData.Instance.SELECT_MONSTERINT);
            gamePanelObj.SetActive(true);
            gamePanelObj.transform.SetAsLastSibling();
            // The event registrations from Start stay while the panel is hidden; OnDestroy drops them.
            this.gameObject.SetActive(false);
        });
        // Each child of loadObj is reset and given row = count/6 and col = count%6; for example
        // child 13 is row 2, column 1.
        int count = 0;
        foreach (Transform trans in loadObj.transform)
        {
            int row = count / MAX_SIZE;
            int col = count % MAX_SIZE;
            LoadItem loadItem = trans.GetComponent<LoadItem>();
            loadItem.Init();
            loadItem.row = row;
            loadItem.col = col;
            itemList.Add(loadItem);
            count++;
        }

        roadInfo = dataList[num];
        // Only cells on the route are switched on.
        for (int i = 0; i < roadInfo.posList.Count; i++)
        {
            loadObj.transform.GetChild(((roadInfo.posList[i].h - 1) * MAX_SIZE + roadInfo.posList[i].v - 1)).gameObject.SetActive(true);
        }
        // Each path step is compared with the next: next h greater sets background 2, h smaller
        // sets 1, v greater sets 4, and v smaller sets 3. Steps that are not adjacent change
        // nothing, and the final cell gets no direction. For example, (2,3)→(3,3) sets 2 on child
        // 8.
        for (int j = 0; j < roadInfo.correctPath.Count - 1; j++)
        {
            if (roadInfo.correctPath[j].h + 1 == roadInfo.correctPath[j + 1].h)
            {
                loadObj.transform.GetChild((roadInfo.correctPath[j].h - 1) * MAX_SIZE + roadInfo.correctPath[j].v - 1).GetComponent<LoadItem>().SetBg(true, 2);
            }
            else if (roadInfo.correctPath[j].h - 1 == roadInfo.correctPath[j + 1].h)
            {
                loadObj.transform.GetChild((roadInfo.correctPath[j].h - 1) * MAX_SIZE + roadInfo.correctPath[j].v - 1).GetComponent<LoadItem>().SetBg(true, 1);
            }
            else if (roadInfo.correctPath[j].v + 1 == roadInfo.correctPath[j + 1].v)
            {
                loadObj.transform.GetChild((roadInfo.correctPath[j].h - 1) * MAX_SIZE + roadInfo.correctPath[j].v - 1).GetComponent<LoadItem>().SetBg(true, 4);
            }
            else if (roadInfo.correctPath[j].v - 1 == roadInfo.correctPath[j + 1].v)
            {
                loadObj.transform.GetChild((roadInfo.correctPath[j].h - 1) * MAX_SIZE + roadInfo.correctPath[j].v - 1).GetComponent<LoadItem>().SetBg(true, 3);
            }
        }
    }
    int pageCount = 0;
    bool isLoading = false;
    private RectTransform contentTrans;

    void GetLevelList(bool isPageOne = true)
    {
        int per_page = 20;
        // Page one resets the counters, dataList and LevelConfig.levelDic; later calls just
        // advance pageCount.
        if (isPageOne)
        {
            pageCount = 1;
            maxCount = ApplicationData.Instance.maxCount;
            currentCount = 0;
            dataList = new List<RoadInfo>();
            LevelConfig.levelDic = new Dictionary<int, LevelInfo>();
        }
        else
        {
            pageCount++;
        }
        if (warpContent == null)
        {
            warpContent = warpContentObj.GetComponent<UIWarpContent>();
        }
        // per_page is how many levels this page is expected to add; with maxCount 45 the pages add
        // 20, 20, then 5.
        if (maxCount - currentCount < 20)
        {
            per_page = maxCount - currentCount;
        }
        // Blocks scroll-triggered requests until the callback clears it.
        isLoading = true;
        Dictionary<string, string> body = new Dictionary<string, string>();
        body.Add("uid", ApplicationData.Instance.UID);
        body.Add("page", pageCount.ToString());
        body.Add("per_page", "20");
        APIRequest.Create("").Send(HTTPMethods.Get, "game/map_all", body, (APIRequest apiRequest, bool isSuccess, string responseText) => {
            if (isSuccess)
            {
                LoadData(responseText);
                LevelConfig.Load(responseText);
                OnRefreshUI();
                if (per_page < 20)
                {
                    allOver = true;
                }
                else
                {
                    allOver = false;
                }
                currentCount += per_page;
                if (currentCount >= maxCount) allOver = true;
                // The first page sets up the scroll list and its callbacks; later pages only
                // extend the data count and refresh.
                if (isPageOne)
                {
                    // Page count rounds up in groups of 20, so 45 levels give 3.
                    int max = maxCount % 20 == 0 ? maxCount / 20 : maxCount / 20 + 1;
                    pagetext.text = "1-" + max;
                    warpContent.ClearWarpItem();
                    warpContent.onInitializeItem = InitLevelItem;
                    warpContent.onValueChange = (Vector2 vt2) => {
                        int m = maxCount % 20 == 0 ? maxCount / 20 : maxCount / 20 + 1;
                        // The displayed page comes from the content offset at 850 units per page;
                        // offset 1700 gives page 3.
                        int n = ((int)(contentTrans.anchoredPosition.y) / 850) + 1;
                        pagetext.text = n + "-" + m;

                        // When the reported y reaches 0 or below, the next page is fetched unless
                        // a request is in flight or all levels are loaded.
                        if (vt2.y <= 0 && !isLoading && !allOver)
                        {
                            GetLevelList(false);
                        }
                    };

                    warpContent.Init(currentCount);
                }
                else
                {
                    warpContent.setDataCount(currentCount);
                    warpContent.refresh();
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
                // A failed later page rolls pageCount back, so the next attempt requests the same
                // page.
                if (!isPageOne) pageCount--;
            }
            // Cleared on both success and failure, so scrolling can trigger loads again.
            isLoading = false;
        });
    }

    /// <summary>
    /// Closing shows the homePanel sibling, brings it to the front and hides this panel.
    /// </summary>
    private void OnCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        this.transform.parent.Find("homePanel").gameObject.SetActive(true);
        this.transform.parent.Find("homePanel").transform.SetAsLastSibling();
        this.gameObject.SetActive(false);
    }
}
