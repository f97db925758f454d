/*
 * Hides this panel on its close button and shows the sibling homePanel, moving it to last sibling
 * so it draws on top; Init accepts a string and ignores it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankPanel : MonoSingleton<RankPanel>
{
    private Button closeBtn;

    private void Start()
    {
        closeBtn = transform.Find("close").GetComponent<Button>();
        closeBtn.onClick.AddListener(OnCloseClick);
    }

    public void Init(string data = null)
    {
        
    }

    private void OnCloseClick()
    {
        gameObject.SetActive(false);
        transform.parent.Find("homePanel").gameObject.SetActive(true);
        transform.parent.Find("homePanel").transform.SetAsLastSibling();
    }
    
}
