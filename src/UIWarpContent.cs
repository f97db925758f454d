using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list on a ScrollRect: one item per index from goItemPrefab under the content, maxPerLine to a
/// row, the content sized to its rows. Scrolling hands the normalized position to onValueChange.
/// </summary>
public class UIWarpContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject item, int dataIndex);
    public delegate void OnValueChange(Vector2 position);

    public OnInitializeItem onInitializeItem;
    public OnValueChange onValueChange;

    public GameObject goItemPrefab;
    public int maxPerLine = 1;
    public float cellWidth;
    public float cellHeight;

    private ScrollRect scrollRect;
    private List<GameObject> itemList = new List<GameObject>();
    private int dataCount;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        scrollRect.onValueChanged.AddListener((Vector2 position) =>
        {
            if (onValueChange != null)
            {
                onValueChange(position);
            }
        });
    }

    public void Init(int count)
    {
        ClearWarpItem();
        setDataCount(count);
        refresh();
    }

    public void setDataCount(int count)
    {
        dataCount = count;
    }

    /// <summary>
    /// Adds the items still missing and hands every item to onInitializeItem.
    /// </summary>
    public void refresh()
    {
        while (itemList.Count < dataCount)
        {
            GameObject item = Instantiate(goItemPrefab, scrollRect.content);
            item.transform.localPosition = new Vector3(itemList.Count % maxPerLine * cellWidth, -(itemList.Count / maxPerLine) * cellHeight, 0);
            itemList.Add(item);
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            onInitializeItem(itemList[i], i);
        }
        int rows = (dataCount + maxPerLine - 1) / maxPerLine;
        scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, rows * cellHeight);
    }

    public void ClearWarpItem()
    {
        foreach (GameObject item in itemList)
        {
            Destroy(item);
        }
        itemList.Clear();
    }
}
