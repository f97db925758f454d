/*
 * Runs one level of a path-drawing puzzle on a grid of UIItem cells, six per row. The player
 * presses the start cell and drags through neighbouring cells, and the level is won when the
 * path's cell count equals the level's posList count before the countdown ends. Init wires the
 * scene once through GetAllComponents and resets the board, timer and path. Each cell's pointer
 * events feed onClickItemDown and onClickItemEnter, which keep tipsLoad (grid indices) and
 * selectedItemList (cells) in step, while Update counts down and checks completion on release.
 * MainManager's pause flag is shared with the other panels: it stops the clock and input here, and
 * the buttons that open other panels set it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;
using BestHTTP;
using SimpleJSON;
using UnityEngine.SceneManagement;

/// <summary>
/// Child paths such as middle/Grid, top/time and win/next are looked up relative to this object, so
/// the scene hierarchy must keep those names.
/// </summary>
public class UIGame : MonoSingleton<UIGame>
{
    /// <summary>
    /// Indexed by monster id (mid or SELECT_MONSTERINT) together with tailLiat and monsterAniList,
    /// so all three arrays need an entry at each id used.
    /// </summary>
    public Sprite[] monsterList;
    public Sprite[] tailLiat;
	public GameObject[] monsterAniList;

	/// <summary>
	/// Parent of the board cells. Child order is the cell index, with row = index / MAX_SIZE and
	/// col = index % MAX_SIZE.
	/// </summary>
	private Transform gridTrans;

    /// <summary>
    /// All cells in child order, filled once by GetAllComponents. Position i here matches the name
    /// Init gives the cell.
    /// </summary>
    private List<UIItem> itemList = new List<UIItem>();
    /// <summary>
    /// Cells of the current path in drag order, start cell first. Its Count is compared with
    /// posList.Count to detect a finished path.
    /// </summary>
    private List<UIItem> selectedItemList = new List<UIItem>();

    private GameObject winPanel;
    private Button nextBtn;
    private Button winBackBtn;

    private GameObject losePanel;
    private Button loseBackBtn;
    private Text timeText;
    private Text loseCoinText;
    private Button extendTimeBtn;
    private Button reStartBtn;

    private GameObject returnHomePanel;
    private Button returnHomeBtn;

    private Button videoRemindBtn;
    private Button coinRemindBtn;
    private Button homeBtn;


    private Button shopBtn;
    private Button closeBtn;

    private Text coinText;
    private Text energyText;
    private Text currentLevelText;
    private Button addEnergyBtn;

    public GameObject addPowerObj;
    private GameObject luckyCardPanel;

    /// <summary>
    /// Level being played. ShowWin advances it before the win panel shows, so Next and RefreshUI
    /// then use the following level.
    /// </summary>
    private int level = 1;

    private UIItem selectedItem;
    private LevelInfo levelInfo;

    /// <summary>
    /// Grid width. A cell's child index is row * MAX_SIZE + col, so row 2, col 3 gives 15.
    /// </summary>
    private int MAX_SIZE = 6;
    //提示尺
    private int tipCount = 4;

    /// <summary>
    /// Number of the next coin hint, starting at 1. OnClickCoinTip uses it as the exponent for the
    /// price, and only the coin path raises it.
    /// </summary>
    private int tip = 1;

    /// <summary>
    /// tipsAdd refuses duplicates, so the Remove in tipsReduce always hits the last entry.
    /// </summary>
    private List<int> tipsLoad = new List<int>();//提示路
    private int tipsIndex = 0; //当前提示位

    /// <summary>
    /// Seconds left. Update subtracts frame time while not paused, and Init sets it from the
    /// level's timeList unless a lasttime is passed.
    /// </summary>
    public float TimeInterVal;
    private int player;

    private Transform monsterTrans;
    private Image tailImage;
    private RectTransform tailTrans;
    private Image monsterImage;


    public GameObject shopPanelObj;
    public GameObject redBagPanelObj;
    /// <summary>
    /// Monster id passed to Init; Start uses it for the first sprites.
    /// </summary>
    private int mid;
    private float lasttime;
    private Transform light1;
    private Transform light2;

    private GameObject nullObj;

    private int playerIndex;
    private GameObject levelPanelObj;
    private Button backBtn;
    private GameObject monster;
    private int tipType;
    private int extendTimeType;
    private Transform handTrans;
    public Tween tween;
	/// <summary>
	/// The singleton's fields are already filled by Init before Start, which relies on
	/// monsterImage, tailImage and tailTrans being set.
	/// </summary>
	void Start()
    {
        // Both events are sent through EventManager, and OnDestroy unregisters both handlers.
        Singleton<EventManager>.Instance.Register("RefreshUI", OnRefreshUI);
        Singleton<EventManager>.Instance.Register("RefreshPlayer", OnRefreshPlayer);
        // Unlike the other lookups, this one is only done here. Update writes the countdown into
        // it every unpaused frame.
        timeText = transform.Find("top/time").GetComponent<Text>();

        monsterImage.sprite = monsterList[mid];
        tailImage.sprite = tailLiat[mid];
        tailImage.SetNativeSize();
        // Killing any running tail tween first keeps a single swing loop on the tail.
        tailTrans.DOKill();
        // Swing loop: rotates to the current angle plus 30 degrees over one second and back,
        // forever. The same pattern is restarted wherever the tail is re-placed.
        tailTrans.DOLocalRotate(tailTrans.eulerAngles + new Vector3(0, 0, 30), 1).SetLoops(-1, LoopType.Yoyo);
    }
	private void OnRefreshUI(params object[] para)
	{
		// Shows the level field, which after a win already holds the next level.
		coinText.text = Singleton<ApplicationData>.Instance.COIN.ToString();
		energyText.text = "体力 x " + Singleton<ApplicationData>.Instance.ENERGY.ToString();
		currentLevelText.text = "第" + level + "关";
	}





	private void OnRefreshPlayer(params object[] param)
	{
		// Switches to the newly selected monster and rebuilds the path at the current level,
		// without touching the timer or the hint counters.
		monsterImage.sprite = monsterList[Singleton<ApplicationData>.Instance.SELECT_MONSTERINT];
		tailImage.sprite = tailLiat[Singleton<ApplicationData>.Instance.SELECT_MONSTERINT];
		tailImage.SetNativeSize();
		levelInfo = LevelConfig.levelDic[level];
		selectedItemList.Clear();
		tipsLoad.Clear();
		// The path restarts as the start cell alone.
		tipsLoad.Add(levelInfo.player.h * MAX_SIZE + levelInfo.player.v);

		foreach (var item in itemList)
		{
			item.Init(Singleton<ApplicationData>.Instance.SELECT_MONSTERINT, false);
		}
		UIItem playerItem = gridTrans.GetChild(levelInfo.player.h * MAX_SIZE + levelInfo.player.v).GetComponent<UIItem>();
		playerItem.SetPlayer(true);
		// Unlike in Init, the monster is placed 3 units below the start cell here.
		monsterTrans.localPosition = gridTrans.GetChild(levelInfo.player.h * MAX_SIZE + levelInfo.player.v).GetComponent<RectTransform>().localPosition - new Vector3(0, 3f, 0);
		tailTrans.localPosition = gridTrans.GetChild(levelInfo.player.h * MAX_SIZE + levelInfo.player.v).transform.localPosition + new Vector3(0f, 48f, 0f);
		selectedItemList.Add(playerItem);
		// The holder is expected to hold one animation child, which is swapped for the selected
		// monster's prefab. Destroy takes effect only at frame end, so a second call in the same
		// frame sees two children and skips the swap.
		if (monsterTrans.childCount == 1)
		{
			Destroy(monsterTrans.GetChild(0).gameObject);
			monster = Instantiate(monsterAniList[Singleton<ApplicationData>.Instance.SELECT_MONSTERINT], monsterTrans);
			monster.transform.localScale = new Vector3(96f, 102f, 1f);
			monster.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
		// Only the level's posList cells are switched on.
		for (int i = 0; i < levelInfo.posList.Count; i++)
		{
			gridTrans.GetChild(levelInfo.posList[i].h * MAX_SIZE + levelInfo.posList[i].v).gameObject.SetActive(true);
		}
		// No drag is active until the start cell is pressed again.
		selectedItem = null;
	}

	private void OnDestroy()
	{
		Singleton<EventManager>.Instance.UnRegister("RefreshUI", OnRefreshUI);
		Singleton<EventManager>.Instance.UnRegister("RefreshPlayer", OnRefreshPlayer);
	}

	private void OnEnable()
	{
		// Back and Home set pause before hiding this screen, so showing it again unpauses the
		// clock and input.
		Singleton<MainManager>.Instance.pause = false;
	}


	void GetAllComponents()
    {
        // Called on every Init, but only the first call wires anything. winPanel stays set
        // afterwards, so listeners are never added twice. Pause is cleared on both paths.
        Singleton<MainManager>.Instance.pause = false;
        if (winPanel)
        {
            return;
        }
        gridTrans = transform.Find("middle/Grid");
        winPanel = transform.Find("win").gameObject;
        winPanel.SetActive(false);

        winBackBtn = transform.Find("win/next/return").GetComponent<Button>();
        winBackBtn.onClick.AddListener(OnClickHome);
        monsterImage = transform.Find("middle/Image").GetComponent<Image>();
        tailImage = transform.Find("middle/tail").GetComponent<Image>();
        tailTrans = transform.Find("middle/tail").GetComponent<RectTransform>();
        handTrans = transform.Find("middle/hand").GetComponent<RectTransform>();

        losePanel = transform.Find("lose").gameObject;
        losePanel.SetActive(false);
        loseBackBtn = transform.Find("lose/back").GetComponent<Button>();
        loseBackBtn.onClick.AddListener(OnClickBack);

        loseCoinText = transform.Find("lose/coin/coinCount").GetComponent<Text>();
        extendTimeBtn = transform.Find("lose/extend").GetComponent<Button>();
        extendTimeBtn.onClick.AddListener(OnClickExtendTime);

        reStartBtn = transform.Find("lose/restart").GetComponent<Button>();
        reStartBtn.onClick.AddListener(OnClickReStart);

        returnHomePanel = transform.Find("returnhome").gameObject;
        returnHomeBtn = transform.Find("returnhome/return").GetComponent<Button>();
        returnHomeBtn.onClick.AddListener(OnClickHome);
        returnHomePanel.SetActive(false);
        addEnergyBtn = transform.Find("top/power/addBtn").GetComponent<Button>();
        light1 = transform.Find("win/light");
        light2 = transform.Find("returnhome/light");
        backBtn = transform.Find("top/back").GetComponent<Button>();
        backBtn.onClick.AddListener(OnBackClick);
        nullObj = transform.Find("null").gameObject;
        nullObj.SetActive(false);
        // Opens the energy panel over this screen with play paused. panelList keeps one instance
        // per key; when the key exists, the object is found again by Unity's "(Clone)" instance
        // name under the same parent.
        addEnergyBtn.onClick.AddListener(() => {
            //上面体力
            Singleton<MainManager>.Instance.pause = true;
            Singleton<AudioManager>.Instance.PlayEffectAudio("click");
            monster.transform.localPosition = Vector3.zero;
            if (!Singleton<MainManager>.Instance.panelList.ContainsKey("addPowerPanel"))
            {
                Singleton<MainManager>.Instance.panelList["addPowerPanel"] = Instantiate(Resources.Load<GameObject>("Prefabs/addPowerPanel"), transform.parent);
            }
			else
			{
                Singleton<MainManager>.Instance.panelList["addPowerPanel"] = transform.parent.Find("addPowerPanel(Clone)").gameObject;
			}
            addPowerObj = Singleton<MainManager>.Instance.panelList["addPowerPanel"];
            addPowerObj.SetActive(true);
            addPowerObj.transform.SetAsLastSibling();
            MonoSingleton<AddPowerPanel>.Instance.Init(0);
        });

        nextBtn = transform.Find("win/next").GetComponent<Button>();
        nextBtn.onClick.AddListener(OnClickNext);

        videoRemindBtn = transform.Find("bottom/video").GetComponent<Button>();
        videoRemindBtn.onClick.AddListener(OnClickVideoTip);
        coinRemindBtn = transform.Find("bottom/coin").GetComponent<Button>();
        coinRemindBtn.onClick.AddListener(OnClickCoinTip);
        homeBtn = transform.Find("bottom/home").GetComponent<Button>();
        homeBtn.onClick.AddListener(OnClickHome);
        shopBtn = transform.Find("bottom/shop").GetComponent<Button>();
        shopBtn.onClick.AddListener(OnClickShop);
        coinText = transform.Find("top/coin/coin/count").GetComponent<Text>();
        energyText = transform.Find("top/power/power/count").GetComponent<Text>();
        currentLevelText = transform.Find("top/title/Text").GetComponent<Text>();
        monsterTrans = transform.Find("middle/Image");
		// Cell coordinates come from child order: with MAX_SIZE 6, child 14 gets row 2, col 2.
		int index = 0;
        foreach (Transform child in gridTrans)
        {
            int y = index / MAX_SIZE;
            int x = index % MAX_SIZE;
            UIItem item= child.GetComponent<UIItem>();
            item.Init(Singleton<ApplicationData>.Instance.SELECT_MONSTERINT, false);
            item.row = y;
            item.col = x;
            item.isPlayer = false;
            itemList.Add(item);
            LongPressOrClickEventtrigger longPress = child.GetComponent<LongPressOrClickEventtrigger>();
            // item is declared inside the loop, so each listener captures its own cell. A press
            // goes to onClickItemDown (start a drag or rewind), and entering a cell goes to
            // onClickItemEnter (extend or step back).
            longPress.onClickDown.AddListener(() =>
            {
                onClickItemDown(item);
            });

            longPress.onEnter.AddListener(() =>
            {
                onClickItemEnter(item);
            });
            index++;
        }
    }

    /// <summary>
    /// Resets everything for level lv: time, hint counters, path, panels, monster and tail. The
    /// default lasttime of -1 takes the level's timeList, while Init(3, id, 12.5f) would start
    /// level 3 with 12.5 seconds.
    /// </summary>
    public void Init(int lv, int monsterid,float lasttime=-1)
    {
        TimeInterVal = lasttime == -1 ? LevelConfig.levelDic[lv].timeList : lasttime;
        // The field uses below need GetAllComponents to have run; after the first call it only
        // clears pause.
        GetAllComponents();
        coinText.text = Singleton<ApplicationData>.Instance.COIN.ToString();
        energyText.text = "体力 x " + Singleton<ApplicationData>.Instance.ENERGY.ToString();
        currentLevelText.text = "第" + lv + "关";
        tipCount = 4;
        tip = 1;
        tipsIndex = 0;
        tipsLoad.Clear();
        // The path is seeded with the start cell's grid index.
        tipsLoad.Add(LevelConfig.levelDic[lv].player.h * MAX_SIZE + LevelConfig.levelDic[lv].player.v);
        winPanel.SetActive(false);
        losePanel.SetActive(false);
        returnHomePanel.SetActive(false);
        nullObj.SetActive(false);
        mid = monsterid;
        level = lv;
        levelInfo = LevelConfig.levelDic[level];
        selectedItemList.Clear();
        handTrans.gameObject.SetActive(false);
        monsterTrans.DORotate(Vector3.zero, 0);
        // The tail is stopped, straightened and put 48 units above the start cell before its swing
        // restarts.
        tailTrans.DOKill();
        tailTrans.DORotate(Vector3.zero, 0);
        tailTrans.localPosition = gridTrans.GetChild(levelInfo.player.h * MAX_SIZE + levelInfo.player.v).transform.localPosition + new Vector3(0f, 48f, 0f);
        tailTrans.DOLocalRotate(tailTrans.eulerAngles + new Vector3(0, 0, 30), 1).SetLoops(-1, LoopType.Yoyo);
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].Init(monsterid, true);
            // Each cell is named by its index. The drag handlers int.Parse these names to compare
            // them with tipsLoad, so the names must stay numeric and match child order.
            itemList[i].name = i.ToString();
        }
        UIItem playerItem = gridTrans.GetChild(levelInfo.player.h * MAX_SIZE + levelInfo.player.v).GetComponent<UIItem>();      
        monsterTrans.localPosition = gridTrans.GetChild(levelInfo.player.h * MAX_SIZE + levelInfo.player.v).GetComponent<RectTransform>().localPosition;
        if (monsterTrans.childCount == 1)
        {
            Destroy(monsterTrans.GetChild(0).gameObject);
            monster = Instantiate(monsterAniList[Singleton<ApplicationData>.Instance.SELECT_MONSTERINT], monsterTrans);
            monster.transform.localScale = new Vector3(96f, 102f, 1f);
            monster.transform.localPosition = new Vector3(0f, 0f, -1f);
        }
        playerIndex = levelInfo.player.h * MAX_SIZE + levelInfo.player.v;
        playerItem.SetPlayer(true);
        
        // The start cell opens selectedItemList, so a finished path's count includes it.
        selectedItemList.Add(playerItem);
        for (int i = 0; i < levelInfo.posList.Count; i++)
        {
            gridTrans.GetChild(levelInfo.posList[i].h * MAX_SIZE + levelInfo.posList[i].v).gameObject.SetActive(true);
        }
        selectedItem = null;
    }
    public void OnGuide()
    {
        // The tutorial hand slides 200 units along x over 2 seconds, then jumps back and repeats.
        // The tween is kept in the public tween field.
        handTrans.gameObject.SetActive(true);
        tween = handTrans.DOLocalMoveX(handTrans.localPosition.x+200, 2f).SetLoops(-1, LoopType.Restart);
    }

    //点击返回
    private void OnBackClick()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        Singleton<AudioManager>.Instance.PlayBgAudio("");
        Singleton<MainManager>.Instance.pause = true;
       
        gameObject.SetActive(false);
        // Same cached-panel pattern as the energy panel: instantiate the prefab on first use,
        // otherwise find "levelPanel(Clone)" under the parent.
        if (!Singleton<MainManager>.Instance.panelList.ContainsKey("levelPanelObj"))
        {
            Singleton<MainManager>.Instance.panelList["levelPanelObj"] = Instantiate(Resources.Load<GameObject>("Prefabs/levelPanel"), transform.parent);
        }
        else
        {
            Singleton<MainManager>.Instance.panelList["levelPanelObj"] = transform.parent.Find("levelPanel(Clone)").gameObject;
        }
        levelPanelObj = Singleton<MainManager>.Instance.panelList["levelPanelObj"];
        levelPanelObj.SetActive(true);
        levelPanelObj.transform.SetAsLastSibling();
		// Lets the level panel and other listeners redraw coins, energy and level.
		Singleton<EventManager>.Instance.Send("RefreshUI");
    }

    //下一关按钮
    private void OnClickNext()
    {

		Singleton<AudioManager>.Instance.PlayEffectAudio("click");
		// With no energy, Next opens the energy panel and a dialog instead, and returns without
		// charging or loading.
		if (Singleton<ApplicationData>.Instance.ENERGY <= 0)
		{
			if (!Singleton<MainManager>.Instance.panelList.ContainsKey("addPowerPanel"))
			{
				Singleton<MainManager>.Instance.panelList["addPowerPanel"] = Instantiate(Resources.Load<GameObject>("Prefabs/addPowerPanel"), transform.parent);
			}
			else
			{
				Singleton<MainManager>.Instance.panelList["addPowerPanel"] = transform.parent.Find("addPowerPanel(Clone)").gameObject;

			}
			addPowerObj = Singleton<MainManager>.Instance.panelList["addPowerPanel"];
			addPowerObj.SetActive(true);
			addPowerObj.transform.SetAsLastSibling();
			MonoSingleton<AddPowerPanel>.Instance.Init(0);

			MonoSingleton<DialogPanel>.Instance.showDialog("体力不够啦！");
			MonoSingleton<AddPowerPanel>.Instance.Init(1);
			return;
        }
        // Each level start costs one energy. The local value drops at once and game/set_dec is
        // told, but its callback only logs failures.
        Singleton<ApplicationData>.Instance.ENERGY--;
        Dictionary<string, string> setParam = new Dictionary<string, string>();
        setParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        setParam.Add("type", "muscle");
        setParam.Add("num", "1");
        APIRequest.Create().Send(HTTPMethods.Post, "game/set_dec", setParam, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
        Singleton<EventManager>.Instance.Send("RefreshUI");
        // ShowWin already advanced level, so this loads the next level with its full time.
        Init(level, Singleton<ApplicationData>.Instance.SELECT_MONSTERINT);
    }

    //重新开始
    private void OnClickReStart()
    {

		Singleton<AudioManager>.Instance.PlayEffectAudio("click");
		// Same energy gate and charge as Next, but it reloads the current level.
		if (Singleton<ApplicationData>.Instance.ENERGY <= 0)
		{
			if (!Singleton<MainManager>.Instance.panelList.ContainsKey("addPowerPanel"))
			{
				Singleton<MainManager>.Instance.panelList["addPowerPanel"] = Instantiate(Resources.Load<GameObject>("Prefabs/addPowerPanel"), transform.parent);
			}
			else
			{
				Singleton<MainManager>.Instance.panelList["addPowerPanel"] = transform.parent.Find("addPowerPanel(Clone)").gameObject;
			}
			addPowerObj = Singleton<MainManager>.Instance.panelList["addPowerPanel"];
			addPowerObj.SetActive(true);
			addPowerObj.transform.SetAsLastSibling();
			MonoSingleton<AddPowerPanel>.Instance.Init(1);
			MonoSingleton<DialogPanel>.Instance.showDialog("体力不够啦！");
			return;
        }
        Singleton<ApplicationData>.Instance.ENERGY--;
        Dictionary<string, string> setParam = new Dictionary<string, string>();
        setParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        setParam.Add("type", "muscle");
        setParam.Add("num", "1");
        APIRequest.Create().Send(HTTPMethods.Post, "game/set_dec", setParam, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
        Singleton<EventManager>.Instance.Send("RefreshUI");
        losePanel.SetActive(false);
        Init(level, Singleton<ApplicationData>.Instance.SELECT_MONSTERINT);

    }

   /// <summary>
   /// Reached from the lose panel's extend button. Sends video/in with type "6" and adve/reported,
   /// then restarts the current level through Init with the level's full time and no energy charge.
   /// Neither request is waited on.
   /// </summary>
   private void OnCloseCall()
    {
        Dictionary<string, string> videoParam = new Dictionary<string, string>();
        videoParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        videoParam.Add("type", "6");
        APIRequest.Create().Send(HTTPMethods.Get, "video/in", videoParam, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", Singleton<ApplicationData>.Instance.UID);
        param.Add("type", extendTimeType.ToString());
        APIRequest.Create().Send(HTTPMethods.Get, "adve/reported", param, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });

        losePanel.SetActive(false);
        Init(level, Singleton<ApplicationData>.Instance.SELECT_MONSTERINT);
    }

    //延长时间
    private void OnClickExtendTime()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");

        OnCloseCall();
    }

    //取消
    private void OnClickBack()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        losePanel.SetActive(false);
    }

    /// <summary>
    /// Duplicates are ignored. onClickItemEnter calls this twice for each forward move, and the
    /// second call adds nothing.
    /// </summary>
    private void  tipsAdd(int value)
    {
        if (tipsLoad.Contains(value))
        {
            return;
        }
        tipsLoad.Add(value);
    }

    /// <summary>
    /// Drops the last path index. Callers use it only while the path holds more than the start
    /// cell.
    /// </summary>
    private void  tipsReduce()
    {
        int last = tipsLoad[tipsLoad.Count - 1];
        tipsLoad.Remove(last);
    }

    //玩家开始移动
    private void onClickItemDown(UIItem item)
    {
        // While another panel is up or the level has ended, presses do nothing.
        if (Singleton<MainManager>.Instance.pause)
        {
            return;
        }

        // Pressing the cell where the monster stands starts a drag. onClickItemEnter ignores cells
        // until selectedItem is set.
        if (item.isPlayer)
        {
            selectedItem = item;
            Singleton<AudioManager>.Instance.PlayEffectAudio("play");
        } else
        {
            // Pressing a cell already on the path rewinds to that cell; cells off the path are
            // ignored.
            if (tipsLoad.Contains(int.Parse(item.name)))
            {
                // A rewind still running stops first, so two never shorten the path together.
                StopAllCoroutines();
                StartCoroutine(returnPointPos(int.Parse(item.name)));
                monsterTrans.DORotate(Vector3.zero, 0);
                // Rewinding all the way to the start puts the tail back in its start pose above
                // the start cell.
                if (item.name == tipsLoad[0].ToString())
                {
                    tailTrans.DOKill();
                    tailTrans.DORotate(Vector3.zero, 0);
                    tailTrans.localPosition = item.transform.localPosition + new Vector3(0f, 48f, 0f);
                    tailTrans.DOLocalRotate(tailTrans.eulerAngles + new Vector3(0, 0, 30), 1).SetLoops(-1, LoopType.Yoyo);
                }
            }
        }
        
    }

    //玩家返回
    IEnumerator returnPointPos(int index)
    {
        int count = tipsLoad.Count;
        // The bound reads tipsLoad.Count live. After the cut it equals i + 1, so the search ends,
        // and an index not on the path changes nothing.
        for (int i = 0; i < tipsLoad.Count; i++)
        {
            if (index == tipsLoad[i])
            {
                int rewindCount = count - i;
                for (int j = tipsLoad.Count - 1; j > i; j--)
                {
                    Singleton<AudioManager>.Instance.PlayEffectAudio("play");
                    yield return new WaitForSeconds(0.1f / rewindCount);
                    // tipsLoad[j] is always the last entry here, so tipsReduce removes exactly
                    // this cell.
                    UIItem item = gridTrans.GetChild(tipsLoad[j]).GetComponent<UIItem>();
                    item.SetPlayer(false);
                    selectedItemList.Remove(item);
                    item.SetBg(false, 0, 0.1f / rewindCount);
                    monsterTrans.DOLocalMove(item.gameObject.GetComponent<RectTransform>().localPosition, 0.1f / rewindCount);
                    tipsReduce();
                }
                // The old end loses its player marker before the target takes it.
                if (selectedItem != null)
                {
                    selectedItem.SetPlayer(false);
                }
                // The cell tapped becomes the path's end and the drag anchor.
                UIItem target = gridTrans.GetChild(tipsLoad[i]).GetComponent<UIItem>();
                selectedItem = target;
                selectedItem.SetPlayer(true);
                selectedItem.SetBg(false, 0, 0.1f / rewindCount);
                monsterTrans.DOLocalMove(selectedItem.gameObject.GetComponent<RectTransform>().localPosition, 0.1f / rewindCount);
            }
        }
    }
    //玩家正确的移动
    private void onClickItemEnter(UIItem item)
    {
        if (Singleton<MainManager>.Instance.pause)
        {
            return;
        }
        if (selectedItem == null)
        {
            return;
        }
        // Re-entering the current end cell does nothing.
        if (selectedItem.row == item.row && selectedItem.col == item.col)
        {
            return;
        }
        Singleton<AudioManager>.Instance.PlayEffectAudio("play");
        //如果只剩起点
        if(int.Parse(item.name)==tipsLoad[0])
        {
            if(tipsLoad.Count==2)
            {
                // Entering the start in other cases skips the direction branches below, so the
                // monster keeps its facing.
                monsterTrans.DORotate(new Vector3(0, 0, 0), 0);
                tailTrans.localPosition = item.transform.localPosition + new Vector3(0f, 48f, 0f);
                tailTrans.DOKill();
                tailTrans.DORotate(new Vector3(0, 0, 0), 0);
                tailTrans.DOLocalRotate(tailTrans.eulerAngles + new Vector3(0, 0, 30), 1).SetLoops(-1, LoopType.Yoyo);
            }
       
        }
        else if (selectedItem.row + 1 == item.row && selectedItem.col == item.col)
        {
            // Facing by direction: row + 1 is 0 degrees, row - 1 is 180, col + 1 is 90 and col - 1
            // is -90.
            monsterTrans.DORotate(new Vector3(0, 0, 0), 0);
            // The tail moves only on the first step from the start. It goes to the side of the
            // start cell opposite the move: +48 y for row + 1, -48 y for row - 1, -48 x for col +
            // 1 and +48 x for col - 1, turned to match the monster.
            if (tipsLoad.Count == 1)
            {
                tailTrans.localPosition = selectedItem.transform.localPosition + new Vector3(0f, 48f, 0f);
                tailTrans.DOKill();
                tailTrans.DORotate(new Vector3(0, 0, 0), 0);
                tailTrans.DOLocalRotate(tailTrans.eulerAngles + new Vector3(0, 0, 30), 1).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else if (selectedItem.row - 1 == item.row && selectedItem.col == item.col)
        {
            monsterTrans.DORotate(new Vector3(0, 0, 180), 0);
            if (tipsLoad.Count == 1)
            {
                tailTrans.localPosition = selectedItem.transform.localPosition + new Vector3(0f, -48f, 0f);
                tailTrans.DOKill();
                tailTrans.DORotate(new Vector3(0, 0, 180), 0);
                tailTrans.DOLocalRotate(tailTrans.eulerAngles + new Vector3(0, 0, 30), 1).SetLoops(-1, LoopType.Yoyo);
            }
        } 
        else if (selectedItem.col + 1 == item.col && selectedItem.row == item.row)
        {
            monsterTrans.DORotate(new Vector3(0, 0, 90), 0);
            if (tipsLoad.Count == 1)
            {
                tailTrans.localPosition = selectedItem.transform.localPosition + new Vector3(-48f, 0f, 0f);
                tailTrans.DOKill();
                tailTrans.DORotate(new Vector3(0, 0, 90), 0);
                tailTrans.DOLocalRotate(tailTrans.eulerAngles + new Vector3(0, 0, 30), 1).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else if (selectedItem.col - 1 == item.col && selectedItem.row == item.row)
        {
            monsterTrans.DORotate(new Vector3(0, 0, -90), 0);
            if (tipsLoad.Count == 1)
            {
                tailTrans.localPosition = selectedItem.transform.localPosition + new Vector3(48f, 0f, 0f);
                tailTrans.DOKill();
                tailTrans.DORotate(new Vector3(0, 0, -90), 0);
                tailTrans.DOLocalRotate(tailTrans.eulerAngles + new Vector3(0, 0, 30), 1).SetLoops(-1, LoopType.Yoyo);
            }
        }

        // A cell with isShowBg set counts as drawn. Only the cell just before the current end
        // (index + 1 == selectIndex in selectedItemList) is accepted, as a one-step undo; any
        // other drawn cell ends the call so the path cannot cross itself.
        if (item.isShowBg)
        {
            int index = GetItemIndex(item);
            int selectIndex = GetItemIndex(selectedItem);
            if (index != -1&& index + 1 == selectIndex)
            {
                selectedItem.SetPlayer(false);
                selectedItemList.Remove(selectedItem);
                selectedItem = item;
                selectedItem.SetPlayer(true);
                // The new end is the end again, so its direction mark is cleared.
                selectedItem.SetBg(false, 0);
                monsterTrans.DOLocalMove(item.gameObject.GetComponent<RectTransform>().localPosition, 0.1f);
                tipsReduce();
            }
            
            return;
        }
        // Forward move: the cell being left gets a direction code for SetBg, which is 2 for row +
        // 1, 1 for row - 1, 4 for col + 1 and 3 for col - 1.
        if (selectedItem.row + 1 == item.row && selectedItem.col == item.col)
        {
            selectedItem.SetBg(true, 2);
            tipsAdd(int.Parse(item.name));
            
        }
        else if (selectedItem.row - 1 == item.row && selectedItem.col == item.col)
        {
            selectedItem.SetBg(true, 1);
            tipsAdd(int.Parse(item.name));
        }
        else if (selectedItem.col + 1 == item.col && selectedItem.row == item.row)
        {
            selectedItem.SetBg(true, 4);
            tipsAdd(int.Parse(item.name));
        }
        else if (selectedItem.col - 1 == item.col && selectedItem.row == item.row)
        {
            selectedItem.SetBg(true, 3);
            tipsAdd(int.Parse(item.name));
        }
        // && binds tighter than ||, so this reads as (row ±1 with the same col) or (col ±1 with
        // the same row). From (2,2), (3,2) passes and (3,3) fails, so diagonal and distant cells
        // never join the path.
        if ((selectedItem.row + 1 == item.row || selectedItem.row - 1 == item.row) && selectedItem.col == item.col || (selectedItem.col + 1 == item.col || selectedItem.col - 1 == item.col) && selectedItem.row == item.row)
        {
            selectedItem.SetPlayer(false);
            selectedItem = item;
            selectedItem.SetPlayer(true);
            monsterTrans.DOLocalMove(item.gameObject.GetComponent<RectTransform>().localPosition, 0.1f);
            selectedItemList.Add(selectedItem);
            tipsAdd(int.Parse(item.name));
        }
    }

    //获取当前点击的item索引
    private int GetItemIndex(UIItem item)
    {
        for (int i = 0; i < selectedItemList.Count; i++)
        {
            if (item.row == selectedItemList[i].row && item.col == selectedItemList[i].col)
            {
                return i;
            }
        }
        return -1;
    }
    private void Update()
    {
        // The light spins run before the pause check, so they keep turning at 60 degrees a second
        // while the win or end panel holds play paused.
        if (winPanel.activeSelf)
        {
            light1.Rotate(new Vector3(0, 0, -Time.deltaTime * 60));
        }
        if(returnHomePanel.activeSelf)
        {
            light2.Rotate(new Vector3(0, 0,-Time.deltaTime * 60));
        }
        // While paused there is no countdown and no release check, and the background track is set
        // to "" every frame.
        if(Singleton<MainManager>.Instance.pause)
        {
            Singleton<AudioManager>.Instance.PlayBgAudio("");
            return;
        }
        TimeInterVal -= Time.deltaTime;
        // From 20 seconds left, the "time" track is requested every frame.
        if(TimeInterVal<=20&&!Singleton<MainManager>.Instance.pause)
        {
            Singleton<AudioManager>.Instance.PlayBgAudio("time");
        }
        // ShowLose sets pause, so the countdown stops from the next frame, and the clamp keeps the
        // display at 0.
        if(TimeInterVal<=0)
        {
            ShowLose();
            TimeInterVal = 0;
        }
        // The cast truncates, so 12.7 seconds shows as "12".
        timeText.text = ((int)TimeInterVal).ToString();
        // Releasing the mouse ends a drag. The path is complete when its cell count, start
        // included, equals posList.Count.
        if(Input.GetMouseButtonUp(0)&&selectedItem!=null)
        {
            selectedItem = null;
            if (selectedItemList.Count == levelInfo.posList.Count)
            {
                Dictionary<string, string> setParam = new Dictionary<string, string>();
                setParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
                setParam.Add("level", level.ToString());
                APIRequest.Create().Send(HTTPMethods.Post, "game/curr_level", setParam, (apiRequest, isSuccess, responseText) =>
                {
                    if (isSuccess)
                    {
						// Reads data.s from the response as an int: 3 plays "show" and opens the
						// red bag panel, 2 plays "show", and any other value plays "unshow". The
						// win or end flow follows in every case.
						int index = (int)JSON.Parse(responseText)["data"]["s"];
						if (index==3)
						{
							Singleton<AudioManager>.Instance.PlayEffectAudio("show");
							monster.transform.localPosition = Vector3.zero;
							// This panel is cached in its own field rather than panelList. Once
							// the field is set, later wins find the clone again by name.
							if (redBagPanelObj == null)
							{
								redBagPanelObj = Instantiate(Resources.Load<GameObject>("Prefabs/redBagPanel"), transform.parent);
							}
							else
							{
								redBagPanelObj = transform.parent.Find("redBagPanel(Clone)").gameObject;
							}
							redBagPanelObj.SetActive(true);
							redBagPanelObj.transform.SetAsLastSibling();
							MonoSingleton<RedBagPanel>.Instance.Init(index,level);
						}
						else if (index == 2)
						{
							Singleton<AudioManager>.Instance.PlayEffectAudio("show");
						}
						else
						{
							Singleton<AudioManager>.Instance.PlayEffectAudio("unshow");
						}
						// While level is below levelDic.Count, the win panel follows. Otherwise
						// the return-home panel shows with play paused.
						if(level<LevelConfig.levelDic.Count)
                        {
							ShowWin();
						} else
						{
							monster.transform.localPosition = Vector3.zero;
							returnHomePanel.SetActive(true);
							Singleton<AudioManager>.Instance.PlayBgAudio("");
							Singleton<MainManager>.Instance.pause = true;
						}
						Singleton<EventManager>.Instance.Send("RefreshUI");
					}
                    else
                    {
                        Debug.LogError("APIRquest Error");
                        return;
                    }
                });
 
            }
        }
    }
    ///展示输
    private void ShowLose()
    {
        // The monster is reset to its local origin before the panel opens, as in the other panel
        // openings.
        monster.transform.localPosition = Vector3.zero;
		losePanel.SetActive(true);
        // The lose panel shows the current coin total, and pause then stops the clock and input.
        loseCoinText.text = Singleton<ApplicationData>.Instance.COIN.ToString();
        Singleton<AudioManager>.Instance.PlayBgAudio("");
        Singleton<MainManager>.Instance.pause = true;
    }
    /// <summary>
    /// 过关
    /// </summary>
    private void ShowWin()
    {
        monster.transform.localPosition = Vector3.zero;
		
        // CURRENT_LEVEL rises only when the finished level is the one right after it. With
        // CURRENT_LEVEL 4, finishing level 5 makes it 5, while replaying level 3 leaves it at 4.
        if (level - 1 == Singleton<ApplicationData>.Instance.CURRENT_LEVEL)
        {
            Singleton<ApplicationData>.Instance.CURRENT_LEVEL += 1;
        }
        // level is advanced here, so Next's Init loads the following level.
        level = level + 1;
        winPanel.SetActive(true);
        Singleton<AudioManager>.Instance.PlayBgAudio("");
        Singleton<MainManager>.Instance.pause = true;
    }
    //回主页
    private void OnClickHome()
    {
		Singleton<AudioManager>.Instance.PlayEffectAudio("click");


		// homePanel is an existing sibling found by name, not a cached clone.
		transform.parent.Find("homePanel").gameObject.SetActive(true);
        transform.parent.Find("homePanel").transform.SetAsLastSibling();
        gameObject.SetActive(false);

		Singleton<AudioManager>.Instance.PlayBgAudio("");
		Singleton<MainManager>.Instance.pause = true;
		// RefreshUI goes to every registered listener, this screen included.
		Singleton<EventManager>.Instance.Send("RefreshUI");

    }

    //商店
    private void OnClickShop()
    {
		Singleton<AudioManager>.Instance.PlayEffectAudio("click");//商城
		monster.transform.localPosition = Vector3.zero;

        // Same cached-panel pattern for the shop; play stays paused until something clears the
        // flag.
        if (!Singleton<MainManager>.Instance.panelList.ContainsKey("shopPanelObj"))
        {
            Singleton<MainManager>.Instance.panelList["shopPanelObj"] = Instantiate(Resources.Load<GameObject>("Prefabs/shopPanel"), transform.parent);
        }
        else
        {
            Singleton<MainManager>.Instance.panelList["shopPanelObj"] = transform.parent.Find("shopPanel(Clone)").gameObject;

        }
        shopPanelObj = Singleton<MainManager>.Instance.panelList["shopPanelObj"];
        shopPanelObj.SetActive(true);
        shopPanelObj.transform.SetAsLastSibling();
		MonoSingleton<shopPanel>.Instance.Init(null);


        Singleton<AudioManager>.Instance.PlayBgAudio("");
        Singleton<MainManager>.Instance.pause = true;
    }


    //提示
    private void Tip()
    {
        // Stops any running rewind, then rewinds the whole path to the start before marking the
        // hint.
        StopAllCoroutines();
        StartCoroutine(returnPointPos(tipsLoad[0]));
        monsterTrans.DORotate(Vector3.zero, 0);
        tailTrans.DOKill();
        tailTrans.DORotate(Vector3.zero, 0);
        tailTrans.localPosition = gridTrans.GetChild(levelInfo.player.h * MAX_SIZE + levelInfo.player.v).transform.localPosition +new Vector3(0f,48f,0f);
        tailTrans.DOLocalRotate(tailTrans.eulerAngles + new Vector3(0,0,30), 1).SetLoops(-1, LoopType.Yoyo);
        // Shows the next stretch of the solution by marking pathList cells 1 to tipCount - 1 with
        // the direction to their successor. tipCount grows by 3 per hint and is capped at
        // pathList.Count - 1, so with 10 path cells the hints mark cells 1-3, then 1-6, then 1-8,
        // and stay there.
        if (tipCount + 1 > LevelConfig.levelDic[level].pathList.Count)
        {
            tipCount = LevelConfig.levelDic[level].pathList.Count - 1;
        }
        for (int i = 1; i < tipCount; i++)
        {
            int x = LevelConfig.levelDic[level].pathList[i].h;
            int y = LevelConfig.levelDic[level].pathList[i].v;

            int nextx = LevelConfig.levelDic[level].pathList[i + 1].h;
            int nexty = LevelConfig.levelDic[level].pathList[i + 1].v;

            // Codes for SetTip: 2 when the next x is x + 1, 4 for x - 1, 3 for y + 1 and 1 for y -
            // 1. x is checked first, so only one code applies.
            if (x + 1 == nextx)
            {
                gridTrans.GetChild(x * MAX_SIZE + y).GetComponent<UIItem>().SetTip(true, 2);
            }
            else if (x - 1 == nextx)
            {
                gridTrans.GetChild(x * MAX_SIZE + y).GetComponent<UIItem>().SetTip(true, 4);
            }
            else if (y + 1 == nexty)
            {
                gridTrans.GetChild(x * MAX_SIZE + y).GetComponent<UIItem>().SetTip(true, 3);
            }
            else if (y - 1 == nexty)
            {
                gridTrans.GetChild(x * MAX_SIZE + y).GetComponent<UIItem>().SetTip(true, 1);
            }
        }
        tipCount += 3;
    }

    //金币提示
    private void OnClickCoinTip()
    {
        // Coin hints can only be bought during play, not while a panel has paused it.
        if (Singleton<MainManager>.Instance.pause)
        {
            return;
        }
		Singleton<AudioManager>.Instance.PlayEffectAudio("click");
		// tip counts purchased hints from 1, so with tipgoldList 10 and tipgoldxList 2 the prices
		// run 10, 20, 40. The power is truncated to int before multiplying.
		int coin = LevelConfig.levelDic[level].tipgoldList * (int)(Mathf.Pow(LevelConfig.levelDic[level].tipgoldxList, tip - 1));
        // The balance may reach exactly 0; only going below it is refused.
        if (Singleton<ApplicationData>.Instance.COIN - coin < 0)
        {
            MonoSingleton<DialogPanel>.Instance.showDialog("金币不够啦！");
            return;
        }
        // The coins are taken locally at once; game/set_dec only logs a failure.
        Singleton<ApplicationData>.Instance.COIN -= coin;
        Dictionary<string, string> setParam = new Dictionary<string, string>();
        setParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        setParam.Add("type", "gold");
        setParam.Add("num", coin.ToString());
        APIRequest.Create().Send(HTTPMethods.Post, "game/set_dec", setParam, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
        // tip rises before the hint is drawn, so the next purchase costs more.
        tip++;
        Tip();
        Singleton<EventManager>.Instance.Send("RefreshUI");
    }

    private void OnTipCloseCall()
    {
        // Tip runs only when video/in answers with success, which is after this method returns.
        // Pause is cleared and the dialog is shown right away, without waiting for either request.
        Dictionary<string, string> videoParam = new Dictionary<string, string>();
        videoParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        videoParam.Add("type", "7");
        APIRequest.Create().Send(HTTPMethods.Get, "video/in", videoParam, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                Tip();

            }
            else
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", Singleton<ApplicationData>.Instance.UID);
        param.Add("type", tipType.ToString());
        APIRequest.Create().Send(HTTPMethods.Get, "adve/reported", param, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
        Singleton<MainManager>.Instance.pause = false;
        MonoSingleton<DialogPanel>.Instance.showDialog("观看成功，继续闯关吧～");
    }


    //添加提示
    private void OnClickVideoTip()
    {
        // Video hints can only be started during play, not while a panel has paused it.
        if (Singleton<MainManager>.Instance.pause)
        {
            return;
        }
		Singleton<AudioManager>.Instance.PlayEffectAudio("click");
		Singleton<AudioManager>.Instance.PlayBgAudio("");
        // Pause is set here and cleared again by OnTipCloseCall in the same call. This path never
        // raises tip, so coin prices are unchanged.
        Singleton<MainManager>.Instance.pause = true;
        OnTipCloseCall();

    }
    public static Sprite LoadSprite(string spriteName)
    {
       
        // Looks under a Resources folder at Sprite/<name>; Resources.Load returns null when no
        // such sprite exists.
        return Resources.Load<Sprite>($"Sprite/{spriteName}");
    }







}
