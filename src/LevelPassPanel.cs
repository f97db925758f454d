/*
 * Shows a level-complete panel labelled with the current level, and both of its buttons return to
 * the home panel sibling.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPassPanel : MonoSingleton<LevelPassPanel>
{
    private Button closeBtn;
    private Button openBtn;
    private Text levelText;
    void Awake()
    {
        closeBtn = transform.Find("close/close").GetComponent<Button>();
        closeBtn.onClick.AddListener(OnCloseClick);
        openBtn = transform.Find("redbag/open").GetComponent<Button>();
        openBtn.onClick.AddListener(OpenClick);
        levelText = transform.Find("redbag/level").GetComponent<Text>();
    }

    /// <summary>
    /// The data argument is ignored; the label reads only ApplicationData.CURRENT_LEVEL.
    /// </summary>
    public void Init(string data = null)
    {
        levelText.text = "第"+ApplicationData.Instance.CURRENT_LEVEL+"guan";
    }
    private void OnCloseClick()
    {
        this.gameObject.SetActive(false);
        this.transform.parent.Find("homePanel").gameObject.SetActive(true);
        this.transform.parent.Find("homePanel").transform.SetAsLastSibling();
    }
    /// <summary>
    /// Does the same as closing, except that the home panel is shown before this panel hides.
    /// </summary>
    private void OpenClick()
    {
        this.transform.parent.Find("homePanel").gameObject.SetActive(true);
        this.transform.parent.Find("homePanel").transform.SetAsLastSibling();
        this.gameObject.SetActive(false);
    }
}
