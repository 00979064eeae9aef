/*
 * Represents one tile: it keeps its grid cell and CardSystem, sets its face sprite from the chosen
 * style, and decides whether it may be picked. The test asks CardSystem.GetCard for side
 * neighbours two columns away and for covering tiles on the layer above. A blocked tile shows its
 * shadow and wobbles when clicked. CheckCoverCardCanSelect reruns that test on the tiles this one
 * may block.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Card : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// 牌Id
    /// </summary>
    public int Id { get; private set; }

    /// <summary>
    /// 是否活跃
    /// </summary>
    public bool Active { get; private set; }

    /// <summary>
    /// 是否可以点击
    /// </summary>
    public bool CanClick { get; private set; }

    /// <summary>
    /// 层级
    /// </summary>
    public int layer { get; private set; }

    public int row { get; private set; }

    public int col { get; private set; }

    private Image face;

    private GameObject shadow;

    private CardSystem cardSystem;

    /// <summary>
    /// Tiles start active and clickable until CheckCanSelect says otherwise.
    /// </summary>
    private void Awake()
    {
        face = transform.Find("Face").GetComponent<Image>();
        shadow = transform.Find("Shadow").gameObject;

        Active = true;
        CanClick = true;
    }

    /// <summary>
    /// Stores the cell used as the key for CardSystem lookups; the checks fail with a null
    /// cardSystem until this runs.
    /// </summary>
    public void SetBaseData(int col, int row, int layer, CardSystem cardSystem) {
        this.layer = layer;
        this.row = row;
        this.col = col;
        this.cardSystem = cardSystem;
    }

    //点击方法
    public void OnPointerClick(PointerEventData eventData)
    {
        Singleton<MusicManager>.Instance.Play("tile_click");
        //选中牌
        if (CanClick)
        {
            cardSystem.SelectCard(this);
        }
        else
        {
            //抖动抖动
            transform.DORotate(new Vector3(0, 0, -30), 0.1f).OnComplete(() =>
            {
                transform.DORotate(Vector3.zero, 0.1f);
            });
        }
    }

    /// <summary>
    /// 跳跃一下
    /// </summary>
    public void Jump() {

        // The division is done on integers before conversion, so a 1080-pixel screen gives a lift
        // of 30 units.
        float scale = Screen.height / 36;
        // Four yoyo loops of 0.1 s rise and fall twice, ending at the start height.
        transform.DOMoveY(transform.position.y + scale, 0.1f).SetLoops(4, LoopType.Yoyo);

    }


    /// <summary>
    /// 设置牌类型
    /// </summary>
    /// <param name="id"></param>
    public void SetCardType(int id)
    {
        int style = (int)Singleton<DataManager>.Instance.style;
        // Ids 34 to 37 all become Id 34 and ids 38 to 41 become Id 35, each with a random face
        // from the other range; for example, id 36 gives Id 34 and a sprite numbered 38 to 41.
        if (id > 33 && id < 38)
        {
            //一万
            Id = 34;
            int random = Random.Range(38, 42);
            string path = "Texture/tile" + style.ToString() + "_" + random.ToString();
            face.sprite = Resources.Load<Sprite>(path);
            return;
        }
        else if (id > 37 && id < 42)
        {
            //四万
            Id = 35;
            int random = Random.Range(34, 38);
            string path = "Texture/tile" + style.ToString() + "_" + random.ToString();
            face.sprite = Resources.Load<Sprite>(path);
            return;
        }
        // Other ids keep their value and their own sprite; for example, style 1 with id 5 loads
        // Texture/tile1_5.
        Id = id;
        string path1 = "Texture/tile" + style.ToString() + "_" + id;
        face.sprite = Resources.Load<Sprite>(path1);

    }

    /// <summary>
    /// 拷贝外观
    /// </summary>
    /// <param name="card"></param>
    public void CloneFace(Card card) {
        transform.Find("Face").GetComponent<Image>().sprite = card.transform.Find("Face").GetComponent<Image>().sprite;
    }

    /// <summary>
    /// 检查是否可以选择
    /// </summary>
    public void CheckCanSelect()
    {

        // The sides block only when both neighbours two columns away, in the same row and layer,
        // are active.
        Vector3 pos = new Vector3(col - 2, row, layer);//左
        Card card = cardSystem.GetCard(pos);
        if (card != null && card.Active)
        {
            pos = new Vector3(col + 2, row, layer);//右
            card = cardSystem.GetCard(pos);
            if (card != null && card.Active)
            {
                SetClick(false);
                return;
            }
        }

        // Any active tile in the 3x3 cells one layer up covers this one.
        for (int j = -1; j < 2; j++)
        {
            for (int i = -1; i < 2; i++)
            {
                pos = new Vector3(col + j, row + i, layer + 1);

                card = cardSystem.GetCard(pos);
                if (card != null && card.Active)
                {
                    SetClick(false);
                    return;
                }
            }
        }

        SetClick(true);
    }


    /// <summary>
    /// 检查封闭的牌可以被选择
    /// </summary>
    public void CheckCoverCardCanSelect()
    {

        // The right neighbour is rechecked only when no active left neighbour exists.
        Vector3 pos = new Vector3(col - 2, row, layer);//左
        Card card = cardSystem.GetCard(pos);
        if (card != null && card.Active)
        {
            card.CheckCanSelect();
        }
        else
        {
            pos = new Vector3(col + 2, row, layer);//右
            card = cardSystem.GetCard(pos);
            if (card != null && card.Active)
            {
                card.CheckCanSelect();
            }
        }

        for (int j = -1; j < 2; j++)
        {
            for (int i = -1; i < 2; i++)
            {
                // Tiles one layer below are rechecked; they become free only if this tile is
                // already inactive.
                pos = new Vector3(col + j, row + i, layer - 1);
                card = cardSystem.GetCard(pos);
                if (card != null && card.Active)
                {
                    card.CheckCanSelect();
                }
            }
        }

    }


    /// <summary>
    /// 设置牌可不可点击
    /// </summary>
    /// <param name="canClick"></param>
    public void SetClick(bool canClick)
    {
        //是否被压下 判断
        CanClick = canClick;
        //关闭阴影
        shadow.SetActive(!canClick);
    }

    /// <summary>
    /// 隐藏或者显示
    /// </summary>
    /// <param name="show"></param>
    public void HideOrShow(bool show) {
        // Neighbour checks read Active, so hide a tile before calling CheckCoverCardCanSelect on
        // it.
        Active = show;
        this.gameObject.SetActive(show);
    }

}
