/*
 * Drives a reward panel with three views: an unopened packet, an opened result and a pass view. A
 * close button stays hidden behind a three-second countdown run in Update. Init picks the view and
 * restarts both the countdown and the flower animation. Opening asks the server for a reward and
 * keeps its gold, muscle and double_id, which the double and energy buttons reuse later, so those
 * buttons rely on an earlier successful open. Each request only logs on failure, and local COIN
 * and ENERGY change only inside success callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class RedBagPanel : MonoSingleton<RedBagPanel>
{
    private Button closeBtn;
    private Text timeText;
    private GameObject openObj;
    private GameObject unopenObj;
    private GameObject passObj;
    private Button openBtn;
    private Button doubleBtn;
    private Button energyBtn;
    private Button passBtn;
    private Text addText;
    private Text infoText;
    private Text levelText;
    /// <summary>
    /// Seconds left before the close button appears. Init and successful reward replies set it back
    /// to 3, and Update clamps it to 0 once it runs out.
    /// </summary>
    private float time = 3f;
    /// <summary>
    /// Level passed to Init. Only the pass path sends it, while the open and energy paths send
    /// CURRENT_LEVEL instead.
    /// </summary>
    private int level=0;
    
    /// <summary>
    /// Gold and muscle come from the latest successful open or pass reply, so the double and energy
    /// buttons can reuse them; they stay 0 until a reply arrives.
    /// </summary>
    private int gold=0;
    private int muscle=0;
    /// <summary>
    /// Set only by a successful open reply and sent back by the double button, so it is 0 if double
    /// is pressed before any open succeeded.
    /// </summary>
    private int doubleId=0;
    /// <summary>
    /// Sent as the ad report type on the pass path; no method in this class assigns it, so the
    /// report carries 0.
    /// </summary>
    private int type=0;

    /// <summary>
    /// The light is spun every frame by Update; the flower is scaled and faded by showFlower.
    /// </summary>
    private Transform lightTrans;
    private Transform flowerTrans;
    
    
    void Awake()
    {
        // Each path must match the prefab hierarchy, or Find returns null and the chained call
        // throws before the listener is added.
        closeBtn = transform.Find("close/close").GetComponent<Button>();
        closeBtn.onClick.AddListener(OnCloseClick);
        timeText = transform.Find("close/Text").GetComponent<Text>();

        passObj = transform.Find("pass").gameObject;
        passBtn = transform.Find("pass/Button").GetComponent<Button>();
        passBtn.onClick.AddListener(OnClickPass);
        lightTrans = transform.Find("pass/light");
        
        flowerTrans = transform.Find("pass/flower");

        unopenObj = transform.Find("unopen").gameObject;
        openBtn = transform.Find("unopen/open").GetComponent<Button>();
        openBtn.onClick.AddListener(OnOpenClick);
        openObj = transform.Find("open").gameObject;
        addText = transform.Find("open/add").GetComponent<Text>();
        infoText = transform.Find("open/info").GetComponent<Text>();
        doubleBtn = transform.Find("open/btn1").GetComponent<Button>();
        doubleBtn.onClick.AddListener(OnClickDouble);
        energyBtn = transform.Find("open/btn2").GetComponent<Button>();
        energyBtn.onClick.AddListener(OnClickEnergy);
        
        
    }

    
    private void Update()
    {
        // Counts down by frame time. While the value is still at or above zero, the close button
        // stays hidden and the label shows whole seconds, so 2.7 displays as 2 and 0.4 as 0.
        time -= Time.deltaTime;
        if (time >= 0)
        {
            closeBtn.gameObject.SetActive(false);
            timeText.text = ((int)time).ToString();
        }
        else
        {
            // Once the countdown expires the value is pinned at 0 and the button shown. The next
            // frame drives it negative again, so this branch repeats every frame until something
            // resets time to 3.
            time = 0;
            closeBtn.gameObject.SetActive(true);
        }

        // Turns the light 60 degrees per second around z; the negative sign gives the opposite
        // direction to a positive angle.
        lightTrans.Rotate(new Vector3(0,0, -Time.deltaTime*60));
    }
    
    /// <summary>
    /// A data value of 3 shows only the pass view. Any other value shows the unopened packet.
    /// </summary>
    public void Init(int  data = 0,int lv=0)
    {
        print(lv);
        level = lv;
        // Restarts the three-second close delay each time the panel is initialised.
        time = 3f;
        // The value 3 only switches the pass view on and leaves the unopen and open objects as
        // they were. The other branch resets to the unopened state with double shown and energy
        // hidden.
        if (data == 3)
        {
            passObj.SetActive(true);
        }
        else
        {
            unopenObj.SetActive(true);
            openObj.SetActive(false);
            passObj.SetActive(false);
            doubleBtn.gameObject.SetActive(true);
            energyBtn.gameObject.SetActive(false);
        }
        // Started by name, so renaming showFlower would make this call fail at run time rather
        // than at compile time.
        StartCoroutine("showFlower");

    }

    

    private void OnCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        // RefreshUI lets other listeners redraw from the COIN value this panel has already
        // updated.
        Singleton<EventManager>.Instance.Send("RefreshUI");
        gameObject.SetActive(false);
        // gamePanel(Clone) is the name Unity gives an instantiated copy. Moving it to last sibling
        // makes it draw above the other panels.
        transform.parent.Find("gamePanel(Clone)").gameObject.SetActive(true);
        transform.parent.Find("gamePanel(Clone)").transform.SetAsLastSibling();
    }
    private void OnOpenClick()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        // The video/in report and the reward request are sent back to back without waiting, so
        // their replies can arrive in either order. Only the reward reply changes state.
        Dictionary<string, string> data=new Dictionary<string, string>();
        data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        data.Add("type", "红包-领取金币");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", data, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
            
        });

        Dictionary<string, string> d=new Dictionary<string, string>();
        d.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // Uses the global CURRENT_LEVEL rather than the level given to Init; muscle is sent as 0
        // here and as 1 in the energy path.
        d.Add("level", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
        d.Add("muscle", "0");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "game/next_level_red_packet", d, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                // Restarting the countdown hides the close button again for three seconds after
                // the reward appears.
                time = 3f;
                JSONNode jsonResponse = JSON.Parse(responseText)["data"];
                gold = (int) jsonResponse["gold"];
                muscle = (int) jsonResponse["muscle"];
                doubleId = (int) jsonResponse["double_id"];
                unopenObj.SetActive(false);
                openObj.SetActive(true);
                // The gold is credited once here; the double button later credits the same amount
                // again.
                Singleton<ApplicationData>.Instance.COIN += gold;
                addText.text = gold.ToString() + "<size=36>金币</size>";
                infoText.text = "当前余额： " + Singleton<ApplicationData>.Instance.COIN.ToString()+ "金币";
                MonoSingleton<DialogPanel>.Instance.showDialog("奖励已领取！");
            }
            else
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
        
    }
    private void OnClickDouble()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        Dictionary<string, string> data=new Dictionary<string, string>();
        data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        data.Add("type", "红包-获取双倍金币");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", data, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
            
        });
        
        Dictionary<string, string> d=new Dictionary<string, string>();
        d.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // Reuses double_id from the last open reply.
        d.Add("double_id", doubleId.ToString());
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "game/double_level_red_packet", d, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                time = 3f;
                // Adds the stored gold a second time, so the total gain is twice the open reward,
                // which the label shows. With gold 50, open adds 50, this adds 50 more and the
                // label reads 100.
                Singleton<ApplicationData>.Instance.COIN += gold;
                addText.text = (gold*2).ToString() + "<size=36>金币</size>";
                infoText.text = "当前余额： " + Singleton<ApplicationData>.Instance.COIN.ToString()+ "金币";
                // Double can be taken once, so its button is swapped for the energy button.
                doubleBtn.gameObject.SetActive(false);
                energyBtn.gameObject.SetActive(true);
                
            }
            else
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
        MonoSingleton<DialogPanel>.Instance.showDialog("奖励已领取！");
    }

    private void OnClickEnergy()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        Dictionary<string, string> data=new Dictionary<string, string>();
        data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        data.Add("type", "红包-领取体力");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", data, (apiRequest, isSuccess, responseText) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("APIRquest Error");
                return;
            }
            
        });
        Dictionary<string, string> d=new Dictionary<string, string>();
        d.Add("uid", Singleton<ApplicationData>.Instance.UID);
        d.Add("level", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
        // Same endpoint as opening, but with muscle 1.
        d.Add("muscle", "1");

        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "game/next_level_red_packet", d, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                // The reply is not parsed. The energy gained is the muscle value kept from the
                // earlier open reply, or 0 if none arrived.
                Singleton<ApplicationData>.Instance.ENERGY+=muscle;
                gameObject.SetActive(false);
                MonoSingleton<DialogPanel>.Instance.showDialog("奖励已领取！");
                
            }
            else
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
    }

    /// <summary>
    /// Runs for the pass button and sends three independent requests: a video report with type 4,
    /// an ad report, and a reward request for the level given to Init. Only the last one changes
    /// state.
    /// </summary>
    private void OnCloseCall()
    {
        Dictionary<string, string> d=new Dictionary<string, string>();
        d.Add("uid", Singleton<ApplicationData>.Instance.UID);
        d.Add("type", "4");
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
        
        
        
        
        
        Dictionary<string, string> packetParam=new Dictionary<string, string>();
        packetParam.Add("uid", Singleton<ApplicationData>.Instance.UID);
        packetParam.Add("level", level.ToString());
        packetParam.Add("muscle", "0");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "game/next_level_red_packet", packetParam, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                time = 3f;
                JSONNode jsonResponse = JSON.Parse(responseText)["data"];
                gold = (int) jsonResponse["gold"];
                muscle = (int) jsonResponse["muscle"];
                // Gold and muscle are both credited at once, then RefreshUI lets other panels
                // redraw.
                Singleton<ApplicationData>.Instance.COIN += gold;
                Singleton<ApplicationData>.Instance.ENERGY += muscle;
                gameObject.SetActive(false);
                Singleton<EventManager>.Instance.Send("RefreshUI");
                
                MonoSingleton<DialogPanel>.Instance.showDialog("奖励已领取！");
            }
            else
            {
                Debug.LogError("APIRquest Error");
                return;
            }
        });
    }

    private void OnClickPass()
    {
        Singleton<AudioManager>.Instance.PlayEffectAudio("click");
        OnCloseCall();
    }

    /// <summary>
    /// Grows the flower to 1.2 over 0.5 s, and after 0.4 s starts a 0.2 s fade that overlaps the
    /// last 0.1 s of the scale. When the fade ends the flower snaps to scale 0 with full alpha, so
    /// it is invisible until the next Init grows it again.
    /// </summary>
    IEnumerator showFlower()
    {
        flowerTrans.DOScale(1.2f, 0.5f);
        yield return new WaitForSeconds(0.4f);
        flowerTrans.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(delegate
            {
                flowerTrans.DOScale(0f, 0f);
                flowerTrans.GetComponent<Image>().DOFade(1, 0f);
          
            });
     

    }
    
}
