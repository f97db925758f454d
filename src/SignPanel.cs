/*
 * Sign-in panel whose only action is its close button, which hides it and brings back the
 * homePanel sibling.
 */
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ‘签到’界面
/// </summary>
public class SignPanel : MonoSingleton<SignPanel>
{
    private Button closeBtn;
    // Use this for initialization
    void Start()
    {
        closeBtn = transform.Find("close/close").GetComponent<Button>();
        closeBtn.onClick.AddListener(OnCloseClick);
    }

    public void Init(string data = null)
    {

    }

    void OnCloseClick()
    {
        gameObject.SetActive(false);
        transform.parent.Find("homePanel").gameObject.SetActive(true);
        // Moving homePanel to the last sibling draws it above the other children of the parent.
        transform.parent.Find("homePanel").transform.SetAsLastSibling();
    }
}
