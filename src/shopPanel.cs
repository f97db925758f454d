/*
 * Shows a grid of 12 monster toggles, each named by its index, and lets the player pick and buy
 * them with coins. Init clears the cached lists and asks the server for unlocked ids, prices and
 * the selected id, then sets each item's children. Child 2 holds the price and is hidden once
 * unlocked, child 3 marks the current selection, and child 4 marks an unlocked item that is not
 * selected. Clicks move the selection, the unlock button buys the last toggled item, and closing
 * sends the chosen id back before hiding. Coin totals live in ApplicationData and are redrawn
 * through the RefreshUI event.
 */
using DG.Tweening;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class shopPanel : MonoSingleton<shopPanel>
{
    private Button closeBtn;
    private Text coinText;
    private Transform monsterTrans;
    /// <summary>
    /// Index of the highlighted item; it can point at a locked one.
    /// </summary>
    private int current_selected;
    /// <summary>
    /// Index of the last toggle whose value changed; the unlock button acts on it.
    /// </summary>
    private int unlock_selected;
    /// <summary>
    /// Last unlocked item chosen. It is written to SELECT_MONSTERINT and sent on close, so
    /// highlighting a locked item never changes it.
    /// </summary>
    private int postid;
    private Button unlockBtn;
    private Button getCoinBtn;
    /// <summary>
    /// Ad report type for the coin path; no method here assigns it, so 0 is sent.
    /// </summary>
    private int type = 0;
    /// <summary>
    /// Unlocked item indices from the server, plus any unlocked in this session.
    /// </summary>
    private List<int> unlockedList=new List<int>{};
    /// <summary>
    /// Prices indexed by id, filled from the "all" array.
    /// </summary>
    private List<int> priceList=new List<int>{};
    
    private void Awake()
    {
        monsterTrans = transform.Find("monsters");
        closeBtn = transform.Find("back").GetComponent<Button>();
        closeBtn.onClick.AddListener(OnCloseClick);
        coinText = transform.Find("coin/count").GetComponent<Text>();
        // Shows the balance at wake time; later changes arrive through OnRefreshUI.
        coinText.text = Singleton<ApplicationData>.Instance.COIN.ToString();
        unlockBtn = transform.Find("unLcokBtn").GetComponent<Button>();
        getCoinBtn = transform.Find("getCoinBtn").GetComponent<Button>();
        unlockBtn.onClick.AddListener (OnClickUnlock);
        getCoinBtn.onClick.AddListener (OnClickGetCoin);
        // Expects at least 12 children under monsters, each named with a number that parses as an
        // int for OnValueChange and onClickItemDown.
        for (int i = 0; i < 12; i++)
        {
            // toggle is declared inside the loop, so each lambda captures its own toggle rather
            // than the last one.
            Toggle toggle = monsterTrans.GetChild(i).GetComponent<Toggle>();
            toggle.onValueChanged.AddListener((bool isOn) =>
            {
                this.OnValueChange(toggle, isOn);
                 
            });
            // Rocks each item's icon to 30 degrees and back, looping forever.
            monsterTrans.GetChild(i).GetChild(1).GetChild(0).DOLocalRotate(new Vector3(0, 0, 30), 1f).SetLoops(-1, LoopType.Yoyo);
        }
        

        // Registered for the panel's lifetime and removed in OnDestroy, so the event does not call
        // into a destroyed panel.
        Singleton<EventManager>.Instance.Register("RefreshUI", OnRefreshUI);
    }

    /// <summary>
    /// Redraws only the coin label from ApplicationData.
    /// </summary>
    private void OnRefreshUI(params object[] param)
    {
        coinText.text = Singleton<ApplicationData>.Instance.COIN.ToString();
    }

    private void OnDestroy()
    {
        Singleton<EventManager>.Instance.UnRegister("RefreshUI", OnRefreshUI);
    }

    /// <summary>
    /// Runs on both on and off changes and ignores isOn, so unlock_selected follows whichever
    /// toggle reported last.
    /// </summary>
    private void OnValueChange(Toggle tog, bool ison)
    {
        unlock_selected = int.Parse(tog.gameObject.name);
        
    }
    
    public void Init(string data = null)
    { 
        // Clearing first keeps a second Init from appending another copy of each list.
        priceList.Clear();
        unlockedList.Clear();
        Dictionary<string, string> listParam=new Dictionary<string, string>();
        listParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        listParam.Add("select_id",Singleton<ApplicationData>.Instance.SELECT_MONSTERINT.ToString());
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "game/get_unlock_master_list", listParam, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                // ids fills unlockedList and all fills priceList in order, so priceList[i] is the
                // price of child i.
                JSONNode data = JSON.Parse(responseText)["data"];
                for (int i = 0; i < data["ids"].Count; i++)
                {
                    unlockedList.Add((int)data["ids"][i]);
                }
                for (int i = 0; i < data["all"].Count; i++)
                {
                    priceList.Add((int)data["all"][i]["gold"]);
                }
                print(priceList.Count);
                // The server's select_id replaces the local choice and becomes both the highlight
                // and postid.
                Singleton<ApplicationData>.Instance.SELECT_MONSTERINT = (int) data["select_id"];

                for (int i = 0; i < priceList.Count; i++)
                {
                    monsterTrans.GetChild(i).GetChild(2).GetChild(1).GetComponent<Text>().text = priceList[i].ToString();
                }
                // Unlocked items lose their price and selection marks and show the unlocked mark;
                // the selected item is adjusted afterwards.
                for (int i = 0; i < unlockedList.Count; i++)
                {
                    monsterTrans.GetChild(unlockedList[i]).GetChild(2).gameObject.SetActive(false);
                    monsterTrans.GetChild(unlockedList[i]).GetChild(3).gameObject.SetActive(false);
                    monsterTrans.GetChild(unlockedList[i]).GetChild(4).gameObject.SetActive(true);
                }
                current_selected = (int) data["select_id"];
                postid = current_selected;
                // When this switches the toggle on, OnValueChange fires and unlock_selected
                // becomes the selected id too.
                monsterTrans.GetChild(current_selected).GetComponent<Toggle>().isOn = true;
                monsterTrans.GetChild(current_selected).GetChild(3).gameObject.SetActive(true);
                monsterTrans.GetChild(current_selected).GetChild(4).gameObject.SetActive(false);
            }
            else
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });

        // Each Init replaces the click listener, so a press runs onClickItemDown once.
        for (int i = 0; i < 12; i++)
        {
            GameObject getObj = monsterTrans.GetChild(i).gameObject;
            getObj.GetComponent<LongPressOrClickEventtrigger>().onClickDown.RemoveAllListeners();
            getObj.GetComponent<LongPressOrClickEventtrigger>().onClickDown.AddListener(() => { onClickItemDown(getObj);});
            
        }

        
    }

    /// <summary>
    /// Moves the highlight. The old item loses its selection mark and gets its unlocked mark back
    /// if it has one, and the new item gets the selection mark only if it is unlocked. Example:
    /// with item 2 selected and unlocked, clicking locked item 5 gives 2 its unlocked mark back,
    /// sets current_selected to 5 and leaves postid at 2.
    /// </summary>
    void onClickItemDown(GameObject obj)
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
       // If the toggle was off, this fires OnValueChange, which sets unlock_selected to this item
       // before the marks move.
       obj.GetComponent<Toggle>().isOn = true;

        if (unlockedList.Contains(current_selected))
        {
            monsterTrans.GetChild(current_selected).GetChild(4).gameObject.SetActive(true);
        }

        monsterTrans.GetChild(current_selected).GetChild(3).gameObject.SetActive(false);
        current_selected = int.Parse(obj.name);
        if (unlockedList.Contains(current_selected))
        {
            monsterTrans.GetChild(current_selected).GetChild(4).gameObject.SetActive(false);
            monsterTrans.GetChild(current_selected).GetChild(3).gameObject.SetActive(true);
            postid = current_selected;
        }
        

      
    }


    private void OnCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        // The chosen unlocked id is stored first and then sent as select_id. The game unpauses and
        // the panel hides only after the reply succeeds.
        Singleton<ApplicationData>.Instance.SELECT_MONSTERINT = postid;
        
        Dictionary<string, string> listParam=new Dictionary<string, string>();
        listParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        listParam.Add("select_id",Singleton<ApplicationData>.Instance.SELECT_MONSTERINT.ToString());
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "game/get_unlock_master_list", listParam, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            { 
                Singleton<MainManager>.Instance.pause = false;
                 gameObject.SetActive(false);
                // Lets listeners react to the newly stored selection.
                Singleton<EventManager>.Instance.Send("RefreshPlayer");
                
            }
            else
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
    }

    /// <summary>
    /// Checks, in order, that prices have arrived, that the balance covers the price and that the
    /// item is not already unlocked, before asking the server to unlock it.
    /// </summary>
    private void OnClickUnlock()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        // Before the prices have arrived there is nothing to unlock.
        if (unlock_selected >= priceList.Count) return;
        // Price check first. Example: 80 coins against a price of 100 gives -20, so it refuses.
        if (Singleton<ApplicationData>.Instance.COIN - priceList[unlock_selected] < 0)
        {
            MonoSingleton<DialogPanel>.Instance.showDialog("金币不够啦！");
            
            return;
        }

        // Because this duplicate check comes after the price check, an already unlocked item the
        // player cannot afford reports the coin shortage instead.
        for (int i = 0; i < unlockedList.Count; i++)
        {
            if (unlock_selected == unlockedList[i])
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("已经解锁啦！");
                return;
            }
          
        }
        
        // Copied so the callback uses the item chosen at send time, even if unlock_selected
        // changes before the reply.
        int master_id = unlock_selected;
        Dictionary<string, string> unlockParam=new Dictionary<string, string>();
        unlockParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        unlockParam.Add("master_id",unlock_selected.ToString());
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "game/set_unlock", unlockParam, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                // The new item drops its price, shows the selection mark and becomes postid.
                monsterTrans.GetChild(master_id).GetChild(2).gameObject.SetActive(false);
                monsterTrans.GetChild(master_id).GetChild(3).gameObject.SetActive(true);
                monsterTrans.GetChild(master_id).GetChild(4).gameObject.SetActive(false);
                unlockedList.Add(master_id);
                postid = master_id;
                // The price comes off the local balance first, then a separate POST to set_dec
                // reports the same amount; that request's failure is only logged.
                Singleton<ApplicationData>.Instance.COIN -= priceList[master_id];
                Dictionary<string, string> data=new Dictionary<string, string>();
                data.Add("uid", Singleton<ApplicationData>.Instance.UID);
                data.Add("type", "gold");
                data.Add("num", priceList[master_id].ToString());
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Post, "game/set_dec", data, (apiRequest1, isSuccess1, responseText1) =>
                {
                    if (!isSuccess1)
                    {
                        Debug.LogError("APIRquest Error");
                        return;
                    }
                    
                });
                // Sent right after set_dec is queued, without waiting for its reply.
                Singleton<EventManager>.Instance.Send("RefreshUI");
            }
            else
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
    }
    /// <summary>
    /// Coin path: a video report with type 8, an ad report and a gold request are sent
    /// independently, and only the gold reply changes state.
    /// </summary>
    private void OnCloseCall()
    {
         Dictionary<string, string> d=new Dictionary<string, string>();
        d.Add("uid", Singleton<ApplicationData>.Instance.UID);
        d.Add("type", "8");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", d, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
            
        });
        
        
        Dictionary<string, string> reportParam=new Dictionary<string, string>();
        reportParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        reportParam.Add("type", type.ToString());
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "adve/reported", reportParam, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
            
        });
        
        
        
        
        
        Dictionary<string, string> goldParam=new Dictionary<string, string>();
        goldParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "game/shop_add_gold", goldParam, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                // The granted gold is added locally. coinText is set here and again by OnRefreshUI
                // when RefreshUI fires.
                int gold = (int) JSON.Parse(responseText)["data"]["gold"];
                Singleton<ApplicationData>.Instance.COIN += gold;
             coinText.text = Singleton<ApplicationData>.Instance.COIN.ToString();
             Singleton<EventManager>.Instance.Send("RefreshUI");
            }
            else
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
    }
    
    

    private void OnClickGetCoin()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        OnCloseCall();
    }
  
}
