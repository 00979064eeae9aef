/*
 * Shows the level-complete screen. On enter it plays the win sound, calls RefreshSaveInfo, and
 * fills in the score, time, stars and next-level thumbnail. It then loads a layout file from
 * StreamingAssets and spawns card objects into two piles. The piles grow and slide in from
 * opposite corners over 1 s, then the dark backdrop and result panel appear. Input is enabled
 * after the view's own 0.2 s scale, which finishes before the card motion. The buttons either pop
 * two layers or pop one and load the next level, and exit destroys the spawned cards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class WinView : UIBase
{
    private Button nextLevelBtn; // 下一关按钮
    private Button backBtn; // 返回按钮
    private Button closeBtn; // 关闭按钮
    private Text scoreText; // 本关得分
    private Text timeText; // 通关时间
    private Image nextLevelImage; // 下一关关卡图标
    private Image starImage; // 星星图标

    private GameObject leftCardPile; //左边的牌堆
    private GameObject rightCardPile;//右边的牌堆
    private GameObject midPanel;//中间面板
    private GameObject blackScreen;//黑色遮罩

    //得到数据管理中心
    private DataManager dm;

    private void Awake()
    {
        GetAllComponent();
    }

    public override void Back()
    {
        base.Back();

        //退出到游戏开始界面
        Singleton<UIManager>.Instance.Pop(2);

        // For example, with completed 5, winning level 4 sends OpenNewLevel and replaying level 2
        // does not. The comparison uses completed as it stands after RefreshSaveInfo ran in
        // OnEnter.
        if (dm.level == dm.completed - 1)
        {
            Singleton<MessageManager>.Instance.SendMessage("OpenNewLevel", null);
        }
    }

    //游戏过关界面的所有按钮
    private void GetAllComponent()
    {
        // The DataManager is cached once, and later reads take its current level, score and time.
        dm = Singleton<DataManager>.Instance;
        canvasGroup = GetComponent<CanvasGroup>();
        leftCardPile = transform.Find("Left").gameObject;
        rightCardPile = transform.Find("Right").gameObject;
        nextLevelBtn = transform.Find("BG/NextBtn").GetComponent<Button>();
        backBtn = transform.Find("BG/BackBtn").GetComponent<Button>();
        closeBtn = transform.Find("BG/CloseBtn").GetComponent<Button>();
        scoreText = transform.Find("BG/Score/Value").GetComponent<Text>();
        timeText = transform.Find("BG/Time/Value").GetComponent<Text>();
        nextLevelImage = transform.Find("BG/NextLevel").GetComponent<Image>();
        starImage = transform.Find("BG/Stars").GetComponent<Image>();
        midPanel = transform.Find("BG").gameObject;
        blackScreen = transform.Find("BlackScreen").gameObject;

        if (nextLevelBtn != null)
            nextLevelBtn.onClick.AddListener(OnNextLevelBtnClick);

        if (backBtn != null)
            backBtn.onClick.AddListener(OnBackBtnClick);

        // Close shares Back's handler, so both pop two layers.
        if (closeBtn != null)
            closeBtn.onClick.AddListener(OnBackBtnClick);
    }

    //刷新得到的成绩
    private void RefreshData()
    {
        //计算星星数量
        int starCount = dm.CalculateStar();

        scoreText.text = dm.Score.ToString();
        timeText.text = dm.Time.Format();

        StyleType style = dm.style;
        int level = dm.level;
        // This uses level + 1 for the next level's thumbnail. For example, Winter level 3 loads
        // Texture/layout3_4.
        string tex = "Texture/layout" + (int)style + "_" + (level + 1);
        nextLevelImage.sprite = Resources.Load<Sprite>(tex);
        // Any count outside 1 to 3, including 0, shows the one-star sprite.
        switch (starCount)
        {
            case 1:
                starImage.sprite = Resources.Load<Sprite>("Texture/onestar");
                break;
            case 2:
                starImage.sprite = Resources.Load<Sprite>("Texture/twostar");
                break;
            case 3:
                starImage.sprite = Resources.Load<Sprite>("Texture/threestar");
                break;
            default:
                starImage.sprite = Resources.Load<Sprite>("Texture/onestar");
                break;
        }
    }

    private void WinAnim(string layoutData)
    {
        // The text is split on semicolons. Entry 0 is the layer count. Each layer i uses the 16
        // entries from index i*16+3, each a row read up to column 35, where '1' marks a card.
        string[] layout = layoutData.Split(';');
        int layerNum = int.Parse(layout[0]);

        GameObject cardPrefab = Singleton<ResourceManager>.Instance.cardPrefab;

        // The k loop walks diagonals of a 16×36 grid. For k 0–15 the walk starts at (row=k,
        // col=0). For k 16–50 it starts at (row=15, col=k-15). Each walk steps row down and col
        // up, so k=20 visits (15,5), (14,6) … (0,20). That diagonal order is the order the cards
        // are instantiated and become siblings under a pile.
        int num = 51;
        for (int i = 0; i < layerNum; i++)
        {
            for (int k = 0; k < num; k++)
            {
                int row;
                int col;
                if (k < Common.layoutRow)
                {
                    row = k;
                    col = 0;
                }
                else
                {
                    row = 15;
                    col = k - 15;
                }

                for (; row >= 0 && col < Common.layoutCol; row--, col++)
                {
                    int line = i * Common.layoutRow + 3 + row;
                    char item = layout[line].ToCharArray()[col];

                    if (item == '1')
                    {
                        GameObject card;
                        // Layer 2 goes to the right pile and all other layers to the left pile.
                        if (i == 2)
                        {
                            card = Instantiate(cardPrefab, rightCardPile.transform);
                        }
                        else
                        {
                            card = Instantiate(cardPrefab, leftCardPile.transform);
                        }

                        //设置前景卡牌的位置
                        Vector2 pos = Common.oriPos + new Vector2(col * Common.cardOffsetX + Common.layerOffsetX * i,
                            row * Common.cardOffsetY + Common.layerOffsetY * i);
                        // Cards sit 41 units apart per column and 48 down per row from
                        // Common.oriPos, and each layer shifts 10 left and 10 up. For example,
                        // layer 1, row 2, column 5 lands at oriPos + (195, -86).
                        card.transform.localPosition = pos;
                    }
                }
            }
        }

        leftCardPile.transform.localScale = Vector3.zero;
        rightCardPile.transform.localScale = Vector3.zero;
        // The piles start at zero scale, the left one at (+w/2, -h/2) and the right at (-w/2,
        // +h/2) in integer half-screen units. Both reach the centre at full size after t seconds.
        leftCardPile.transform.localPosition = new Vector3(Screen.width / 2, -Screen.height / 2, 0);
        rightCardPile.transform.localPosition = new Vector3(-Screen.width / 2, Screen.height / 2, 0);
        float t = 1f;
        leftCardPile.transform.DOScale(1f, t);
        rightCardPile.transform.DOScale(1f, t);

        leftCardPile.transform.DOLocalMove(Vector3.zero, t, false);
        // Only the right pile's move triggers the backdrop and panel. This works because both
        // moves share the same duration t.
        rightCardPile.transform.DOLocalMove(Vector3.zero, t, false).OnComplete(delegate ()
        {
            blackScreen.SetActive(true);
            midPanel.transform.DOScale(1f, 0.25f);
        });
    }

    private void ExitClear()
    {
        // Destroy takes effect at the end of the frame, so the child list does not change while
        // this loop runs.
        foreach (Transform child in rightCardPile.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in leftCardPile.transform)
        {
            Destroy(child.gameObject);
        }
        blackScreen.SetActive(false);
        // The panel is reset to zero scale so the next WinAnim can grow it again. The piles are
        // reset by WinAnim itself.
        midPanel.transform.localScale = Vector3.zero;
    }

    //游戏过关界面的状态默认进入方法
    public override void OnEnter()
    {
        base.OnEnter();

        //播放胜利音乐
        Singleton<MusicManager>.Instance.Play("win");

        // Saving runs before RefreshData and before any button compares level with completed.
        Singleton<DataManager>.Instance.RefreshSaveInfo();

        SetCanvasGroup(true);
        RefreshData();
        // The layout loads in a coroutine, so the cards and input arrive at least one frame after
        // entry.
        StartCoroutine(AsyncLoadLayout());
    }

    /// <summary>
    /// 异步加载关卡布局
    /// </summary>
    private IEnumerator AsyncLoadLayout()
    {
        string path = Application.streamingAssetsPath + "/Layout/Zhenxing_win";
        WWW www = new WWW(path);
        yield return www;

        // This waits for the WWW request to finish, then feeds its text straight to WinAnim.
        WinAnim(www.text);
        // This scales the whole view, not the panel, so input turns on about 0.2 s in, while the 1
        // s card tween is still running.
        transform.DOScale(1f, 0.2f).OnComplete(delegate ()
        {
            BtnInteractable(true);
        });
    }

    //游戏过关界面的状态默认退出方法
    public override void OnExit()
    {
        base.OnExit();
        StopAllCoroutines();
        BtnInteractable(false);
        SetCanvasGroup(false);
        // Cards are cleared only on exit. OnPause hides the screen but keeps them.
        ExitClear();
    }

    //游戏过关界面的状态默认暂停方法
    public override void OnPause()
    {
        base.OnPause();
        BtnInteractable(false);
        SetCanvasGroup(false);
    }

    //游戏过关界面的状态默认恢复方法
    public override void OnResume()
    {
        base.OnResume();
        BtnInteractable(true);
        SetCanvasGroup(true);
    }

    //游戏过关界面的交互管理
    private void BtnInteractable(bool flag)
    {
        canvasGroup.interactable = flag;
    }

    //游戏过关界面隐藏/显示设置
    private void SetCanvasGroup(bool active)
    {
        if (active == true)
        {
            canvasGroup.alpha = 1.0f;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            canvasGroup.alpha = 0.0f;
            canvasGroup.blocksRaycasts = false;
        }
    }

    //游戏过关界面的下一关按钮调用方法
    public void OnNextLevelBtnClick()
    {
        Singleton<MusicManager>.Instance.Play("button_click");
        // On the last level (level ≥ levelNum - 1), Next behaves like Back. Otherwise it pops only
        // this screen, loads the next layout and posts NextLevel. For example, with levelNum 10,
        // level 9 pops two layers and level 8 loads level 9.
        if (dm.level >= dm.levelNum - 1)
        {
            //如果进入最后一关，出栈过关最后一个游戏界面
            Singleton<UIManager>.Instance.Pop(2);
            if (dm.level == dm.completed - 1)
            {
                Singleton<MessageManager>.Instance.SendMessage("OpenNewLevel", null);
            }
        }
        else
        {
            //进入下一关
            Singleton<UIManager>.Instance.Pop();
            // The layout is loaded before NextLevel is posted, so listeners see the new level's
            // data.
            dm.LoadLayoutData(dm.level + 1);
            Singleton<MessageManager>.Instance.SendMessage("NextLevel", null);
        }
    }

    //游戏过关界面的返回按钮
    public void OnBackBtnClick()
    {
        Singleton<MusicManager>.Instance.Play("button_click");

        //出栈过关最后一个游戏界面
        Singleton<UIManager>.Instance.Pop(2);

        if (dm.level == dm.completed - 1)
        {
            Singleton<MessageManager>.Instance.SendMessage("OpenNewLevel", null);
        }
    }
}
