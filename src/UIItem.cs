/*
 * Draws one grid cell: a colored background that can stretch toward a neighboring side with a
 * DOTween size animation, an arrow turned to one of four sides, and row, column and player flags.
 * Init must run before SetTip or SetBg, because it resolves the child components both use, resets
 * every visual state and leaves the cell inactive for the caller to activate.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIItem : MonoBehaviour {
    /// <summary>
    /// 物体图片
    /// </summary>
	Image bgImage;
    RectTransform bgTrans;
    public Color32[] colorList;
    /// <summary>
    /// 引导箭头下标
    /// </summary>
	RectTransform tipTrans;
    /// <summary>
    /// 方格中的 行
    /// </summary>
	public int row;
    /// <summary>
    /// 方格中的 列
    /// </summary>
	public int col;
    /// <summary>
    /// 是否是玩家
    /// </summary>
	public bool isPlayer;
    public bool isShowBg;

    /// <summary>
    /// 获取 图片 和 箭头
    /// </summary>
    void GetAllComponents() {
        // The child lookups run once; a set bgImage means all three references are already cached.
        if (bgImage) {
            return;
        }
        bgImage = transform.Find("bg").GetComponent<Image>();
        bgTrans = transform.Find("bg").GetComponent<RectTransform>();
		// The arrow is taken by position as child 0, so the hierarchy order matters.
		tipTrans = transform.GetChild(0).GetComponent<RectTransform>();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="id">下标</param>
    /// <param name="init">绘制时用false，每次计算之前为true</param>
	public void Init(int id, bool init=false) {
        GetAllComponents();
        // id must be a valid index into colorList, which fixes the cell's color.
        bgImage.color = colorList[id];
        SetBg(false, 0, 0, init);
        SetPlayer(false);
        SetTip(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置 引导的方向
    /// </summary>
    /// <param name="isShow"> 是否显示</param>
    /// <param name="type"> 方向</param>
    public void SetTip(bool isShow, int type=0) {
        tipTrans.gameObject.SetActive(isShow);
        if (isShow) {
            Vector3 vector = Vector3.zero;
            // Types 1 to 4 turn the arrow by -90, 0, 90 and 180 degrees on Z; any other type keeps
            // zero rotation, the same as type 2.
            switch (type) {
                case 1:
                    vector = new Vector3(0, 0, -90);
                    break;
                case 2:
                    vector = new Vector3(0, 0, 0);
                    break;
                case 3:
                    vector = new Vector3(0, 0, 90);
                    break;
                case 4:
                    vector = new Vector3(0, 0, 180);
                    break;
            }
            tipTrans.localEulerAngles = vector;
        }
    }

    public void SetPlayer(bool isShow) {
        isPlayer = isShow;
    }

    /// <summary>
    /// 点击 后的 效果
    /// </summary>
    /// <param name="isShow">是否显示</param>
    /// <param name="type">点击方向</param>
    /// <param name="time">显示时间</param>
    /// <param name="init">是否是初始化</param>
    public void SetBg(bool isShow, int type=0, float time=0, bool init=false) {
        isShowBg = isShow;
        // A highlight tween still running would finish after this one and undo it.
        bgTrans.DOKill();
        if (isShow) {
            bgImage.gameObject.SetActive(true);
            Vector2 vector = new Vector2(0.5f, 0.5f);
            Vector3 position = Vector3.zero;
            Vector2 size = new Vector2(96, 96);
            // Example, type 1: the pivot moves to the bottom edge and sits 48 units, half the 96
            // base size, below the origin, so the height tween to 198 grows upward from there.
            // Type 0 or an unknown type stays a centered 96 by 96 square.
            switch (type) {
                case 1:
                    vector = new Vector2(0.5f, 0);
                    size = new Vector2(96, 198);
                    position = new Vector3(0, -48);
                    break;
                case 2:
                    vector = new Vector2(0.5f, 1);
                    size = new Vector2(96, 198);
                    position = new Vector3(0, 48);
                    break;
                case 3:
                    vector = new Vector2(1, 0.5f);
                    size = new Vector2(198, 96);
                    position = new Vector3(48, 0);
                    break;
                case 4:
                    vector = new Vector2(0, 0.5f);
                    size = new Vector2(198, 96);
                    position = new Vector3(-48, 0);
                    break;
            }
            bgTrans.pivot = vector;
            bgTrans.localPosition = position;
            // The grow takes 0.11 seconds; the image was enabled above, so the callback only keeps
            // it on.
            bgTrans.DOSizeDelta(size, 0.11f).onComplete = () => bgImage.gameObject.SetActive(true);
            // A shown highlight clears the player flag.
            SetPlayer(false);
        } else {
            // With init the image hides at once rather than only when the shrink tween ends.
            if (init) {
                bgImage.gameObject.SetActive(false);
            }
            // A time of 0 falls back to 0.1 seconds; the image hides once the shrink back to 96 by
            // 96 completes.
            bgTrans.DOSizeDelta(new Vector2(96, 96), time!=0?time:0.1f).onComplete = () => bgImage.gameObject.SetActive(false);
        }
    }
}
