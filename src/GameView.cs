/*
 * Drives the in-game screen. It finds its buttons, labels and backgrounds by child path, sends
 * clicks to the CardSystem on the same GameObject, and keeps the time, score, available-move and
 * undo displays in line with DataManager. Most updates arrive through MessageManager listeners
 * registered once in Awake, while Update advances the timer and takes points off at intervals. The
 * UIBase lifecycle hooks slide the view in and out with DOTween, show or hide the banner ad and
 * toggle the CanvasGroup, and the game starts only after the slide-in. Input is gated by
 * CanvasGroup.interactable, which Back also checks.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class GameView : UIBase
{
    Button pauseBtn;
    Button shuffleBtn;
    Button hintBtn;
    Button undoBtn;
    Button backBtn;
    Button helpBtn;
    Button replayBtn;
    /// <summary>
    /// Time.time of the last accepted hint or shuffle click; both start at 0 and drive the 0.5
    /// second throttles in the click handlers.
    /// </summary>
    float hintLastTime;
    float shuffleLastTime;

    Text timeText;
    Text stepText;
    Text scoreText;

    Image timeBG;
    Image stepBG;
    Image scoreBG;
    Image leftBtnsBG;
    Image rightBtnsBG;

    /// <summary>
    /// Timer taken from DataManager.Time in Awake; Update ticks it, and Replay and RefreshView
    /// reset it.
    /// </summary>
    Timing timer;
    CardSystem cardSystem;
    DataManager dataManager;
    AnimController animCtrl;

    private void Awake()
    {
        // GetAllComponent must run first because it assigns dataManager, which the timer lookup
        // below reads; in the other order that lookup would throw on a null reference.
        GetAllComponent();
        RegisterMsg();

        timer = dataManager.Time;
        // The timer stays stopped until the TimeStart message calls timer.Start.
        timer.Stop();
    }

    /// <summary>
    /// 注册消息
    /// </summary>
    void RegisterMsg()
    {
        MessageManager.Instance.AddMsgListener("TimeStart", (p) =>
        {
            timer.Start();
        });
        MessageManager.Instance.AddMsgListener("Eliminate", (obj) =>
        {
            // The payload's Values is cast to Card[]; EliminateAnim reads indices 0 and 1, so the
            // sender must supply at least two cards.
            EliminateAnim((Card[])obj.Values);
        });
        // Each match adds 100 points; the listeners below redraw the score, available moves and
        // undo icon from current state.
        MessageManager.Instance.AddMsgListener("Eliminate", (p) => dataManager.Score += 100);
        MessageManager.Instance.AddMsgListener("Eliminate", (p) => RefreshScore());
        MessageManager.Instance.AddMsgListener("Eliminate", (p) => RefreshStep());
        MessageManager.Instance.AddMsgListener("Eliminate", (p) => RefreshUndoBtn());
        MessageManager.Instance.AddMsgListener("Shuffle", (p) => RefreshStep());
        MessageManager.Instance.AddMsgListener("Shuffle", (p) => RefreshUndoBtn());
        MessageManager.Instance.AddMsgListener("Replay", (p) => Replay());
        // NextLevel reuses Replay's reset and then stops the timer, which in this class only the
        // TimeStart message starts again.
        MessageManager.Instance.AddMsgListener("NextLevel", (p) => Replay());
        MessageManager.Instance.AddMsgListener("NextLevel", (p) => timer.Stop());
        // Rebuilds every display from current data and re-enables input; with OnResume, this is
        // the only code here that sets interactable back to true.
        MessageManager.Instance.AddMsgListener("Refresh", (p) =>
        {
            RefreshScore();
            RefreshStep();
            RefreshUndoBtn();
            timeText.text = "Time: " + timer.Format();
            BtnInteractable(true);
        });
    }

    void GetAllComponent()
    {
        // RequireComponent guarantees the CanvasGroup exists. CardSystem is looked up on this same
        // GameObject, and the click handlers allow for it being null.
        canvasGroup = GetComponent<CanvasGroup>();
        cardSystem = GetComponent<CardSystem>();
        dataManager = DataManager.Instance;
        // 获取按钮组件
        shuffleBtn = transform.Find("LeftButtons/ShuffleBtn").GetComponent<Button>();
        hintBtn = transform.Find("LeftButtons/HintBtn").GetComponent<Button>();
        backBtn = transform.Find("LeftButtons/BackBtn").GetComponent<Button>();
        replayBtn = transform.Find("LeftButtons/ReplayBtn").GetComponent<Button>();

        pauseBtn = transform.Find("RightButtons/PauseBtn").GetComponent<Button>();
        // The undo button sits at the NoundoBtn path; RefreshUndoBtn switches its sprite between
        // Noundo and Undo.
        undoBtn = transform.Find("RightButtons/NoundoBtn").GetComponent<Button>();
        helpBtn = transform.Find("RightButtons/HelpBtn").GetComponent<Button>();

        // 文本组件
        timeText = transform.Find("Info/Time/Value").GetComponent<Text>();
        stepText = transform.Find("Info/Step/Value").GetComponent<Text>();
        scoreText = transform.Find("Info/Score/Value").GetComponent<Text>();

        timeBG = transform.Find("Info/Time").GetComponent<Image>();
        stepBG = transform.Find("Info/Step").GetComponent<Image>();
        scoreBG = transform.Find("Info/Score").GetComponent<Image>();
        leftBtnsBG = transform.Find("LeftButtons").GetComponent<Image>();
        rightBtnsBG = transform.Find("RightButtons").GetComponent<Image>();

        // 绑定按钮点击事件
        if (pauseBtn != null)
            pauseBtn.onClick.AddListener(OnPauseBtnClick);
        // Each check skips a child that was found but has no Button; a child path that does not
        // exist would already have thrown in the Find chain above.
        if (shuffleBtn != null)
            shuffleBtn.onClick.AddListener(OnShuffleBtnClick);
        if (hintBtn != null)
            hintBtn.onClick.AddListener(OnHintBtnClick);
        if (undoBtn != null)
            undoBtn.onClick.AddListener(OnUndoBtnClick);
        if (backBtn != null)
            backBtn.onClick.AddListener(OnBackBtnClick);
        if (replayBtn != null)
            replayBtn.onClick.AddListener(OnReplayBtnClick);
        if (helpBtn != null)
            helpBtn.onClick.AddListener(OnHelpBtnClick);

        // Plays the match effect at the midpoint that EliminateAnim computes.
        animCtrl = transform.Find("EliminateAnim").GetComponent<AnimController>();
    }

    private void Update()
    {
        // The label and the score penalty are only processed on frames where Tick returns true.
        if (timer.Tick())
        {
            timeText.text = "Time: " + timer.Format();
            // 计cd为15秒,则(int)time % 15 == 0即为15s后
            if ((int)timer.GetTime() % 15 == 0 && dataManager.Score >= 50)
            {
                // Example: GetTime() at 30.4 gives (int)30.4 = 30 and 30 % 15 = 0, so 50 points
                // are taken; the Score >= 50 test keeps the score from going below zero.
                dataManager.Score -= 50;
                RefreshScore();
            }
        }
    }

    public override void Back()
    {
        base.Back();
        // Pops only while the view accepts input, so a Back during the slide-out or while paused
        // (interactable false) is ignored.
        if (canvasGroup.interactable)
        {
            UIManager.Instance.Pop();
        }
    }

    public void EliminateAnim(Card[] cards)
    {
        Card leftCard = null;
        Card rightCard = null;
        // Sorts the pair by screen x so the left clone always moves left and the right clone
        // right, whatever order the cards arrived in; equal x puts cards[0] on the left.
        if (cards[0].transform.position.x > cards[1].transform.position.x)
        {
            rightCard = cards[0];
            leftCard = cards[1];
        }
        else
        {
            rightCard = cards[1];
            leftCard = cards[0];
        }

        // 生成两个动画动态单位与静态牌图像一样
        GameObject cardPrefab = ResourceManager.Instance.cardPrefab;
        // Two fresh prefab instances under this view carry the animation, taking the matched
        // cards' faces and positions below.
        GameObject leftCardGo = Instantiate(cardPrefab, transform);
        GameObject rightCardGo = Instantiate(cardPrefab, transform);

        // 关闭raycastTarget,否则会阻挡上层画布的射线检测
        leftCardGo.GetComponent<Image>().raycastTarget = false;
        rightCardGo.GetComponent<Image>().raycastTarget = false;

        leftCardGo.GetComponent<Card>().CloneFace(leftCard);
        rightCardGo.GetComponent<Card>().CloneFace(rightCard);

        // 将牌转移到被选中牌的位置
        leftCardGo.transform.position = leftCard.transform.position;
        rightCardGo.transform.position = rightCard.transform.position;

        Vector2 leftPos = leftCardGo.transform.position;
        Vector2 rightPos = rightCardGo.transform.position;
        float middleHeight = (leftPos.y + rightPos.y) / 2;

        // Screen.width / 6 is integer division. Example: width 1080 gives 180, and cards at
        // (400,300) and (600,500) give middleHeight 400, leftTarget (220,400), rightTarget
        // (780,400), midTarget (500,400) and final stops (479.5,400) and (520.5,400).
        Vector2 leftTarget = new Vector2(leftPos.x - Screen.width / 6, middleHeight);
        Vector2 rightTarget = new Vector2(rightPos.x + Screen.width / 6, middleHeight);

        Vector2 midTarget = (leftTarget + rightTarget) / 2;
        Vector2 leftMidTarget = new Vector2(midTarget.x - 20.5f, midTarget.y);
        Vector2 rightMidTarget = new Vector2(midTarget.x + 20.5f, midTarget.y);

        // Each clone moves in two legs: first apart to its outer target, then back in to 20.5
        // units either side of the middle.
        leftCardGo.transform.DOMove(leftTarget, Common.eliminateTime).OnComplete(() =>
        {
            leftCardGo.transform.DOMove(leftMidTarget, Common.eliminateTime);
        });
        rightCardGo.transform.DOMove(rightTarget, Common.eliminateTime).OnComplete(() =>
        {
            // Cleanup, sound and the effect hang only off the right clone's chain; both chains
            // start together and use the same eliminateTime per leg, so the left clone has
            // finished moving when both are destroyed.
            rightCardGo.transform.DOMove(rightMidTarget, Common.eliminateTime).OnComplete(() =>
            {
                Destroy(leftCardGo);
                Destroy(rightCardGo);
                MusicManager.Instance.Play("tile_match");

                animCtrl.Play(midTarget);
            });
        });
    }

    /// <summary>
    /// 刷新步数
    /// </summary>
    public void RefreshStep()
    {
        stepText.text = "Available: " + cardSystem.CalculateStep();
    }

    /// <summary>
    /// 刷新分数
    /// </summary>
    public void RefreshScore()
    {
        scoreText.text = "Score: " + dataManager.Score;
    }

    /// <summary>
    /// 刷新悔棋按钮状态
    /// </summary>
    public void RefreshUndoBtn()
    {
        // Fewer than two undo entries (0 or 1) shows the Noundo sprite, two or more shows Undo;
        // only the sprite changes, and the button stays clickable.
        int count = cardSystem.GetUndoStackCount();
        if (count < 2)
            undoBtn.GetComponent<Image>().sprite = ResourceManager.Instance.GetStyleResource("Noundo");
        else
            undoBtn.GetComponent<Image>().sprite = ResourceManager.Instance.GetStyleResource("Undo");
    }

    /// <summary>
    /// 重启本关
    /// </summary>
    public void Replay()
    {
        // Sets score and labels directly rather than through RefreshScore and recomputes available
        // moves; the Replay and NextLevel messages both lead here.
        dataManager.Score = 0;
        timeText.text = "Time: 0:00";
        scoreText.text = "Score: 0";
        RefreshStep();
        timer.Reset();
    }

    /// <summary>
    /// 根据风格刷新UI
    /// </summary>
    private void RefreshView()
    {
        // Runs on each OnEnter: recolours the text and reskins every background and button for the
        // current style, and also zeroes the timer and score, so each entry starts a fresh
        // session.
        ResourceManager instance = ResourceManager.Instance;
        Color txtColor = instance.GetStyleTextColor();
        timeText.color = txtColor;
        scoreText.color = txtColor;
        stepText.color = txtColor;
        timeText.text = "Time: 0:00";
        scoreText.text = "Score: 0";
        timer.Reset();
        dataManager.Score = 0;

        GetComponent<Image>().sprite = instance.GetStyleResource("StyleBG");
        timeBG.sprite = instance.GetStyleResource("TextBG");
        stepBG.sprite = instance.GetStyleResource("Match");
        scoreBG.sprite = instance.GetStyleResource("TextBG");
        leftBtnsBG.sprite = instance.GetStyleResource("LeftBG");
        rightBtnsBG.sprite = instance.GetStyleResource("RightBG");

        pauseBtn.GetComponent<Image>().sprite = instance.GetStyleResource("Pause");
        shuffleBtn.GetComponent<Image>().sprite = instance.GetStyleResource("Shuffle");
        hintBtn.GetComponent<Image>().sprite = instance.GetStyleResource("Hint");
        // Undo starts as Noundo; RefreshUndoBtn switches it once the undo stack holds two entries.
        undoBtn.GetComponent<Image>().sprite = instance.GetStyleResource("Noundo");
        backBtn.GetComponent<Image>().sprite = instance.GetStyleResource("GameBack");
        helpBtn.GetComponent<Image>().sprite = instance.GetStyleResource("Help");
        replayBtn.GetComponent<Image>().sprite = instance.GetStyleResource("Replay");
    }

    /// <summary>
    /// 如果玩家点击Hint按钮时没有Hint
    /// </summary>
    private void NoHint()
    {
        // Integer division, e.g. a height of 1920 gives 53. Four Yoyo loops of 0.1 s move the
        // shuffle button up, down, up and down, ending where it started after 0.4 s, inside the
        // 0.5 s hint throttle.
        float moveY = Screen.height / 36;

        shuffleBtn.transform.DOLocalMoveY(shuffleBtn.transform.localPosition.y + moveY, 0.1f).SetLoops(4, LoopType.Yoyo);
    }

    #region GameView : UIBase
    /// <summary>
    /// 进入游戏视图
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        RefreshView();
        SetCanvasGroup(true);

        AdmobManager.Instance.ShowBannerView();
        // Kills tweens still running on this transform, such as an unfinished slide-out from
        // OnExit, whose completion would otherwise hide the canvas group again.
        transform.DOKill();
        transform.DOLocalMoveX(0, 0.3f).OnComplete(() =>
        {
            // The game starts only once the 0.3 s slide-in has completed.
            cardSystem.StartGame();
        });
    }

    /// <summary>
    /// 退出游戏视图
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        // Input is cut before the slide so clicks and Back are ignored while leaving; the canvas
        // group is hidden only when the slide ends, but CardSystem.ExitGame runs at once.
        BtnInteractable(false);

        AdmobManager.Instance.HideBannerView();
        transform.DOLocalMoveX(Screen.width, 0.3f).OnComplete(() =>
        {
            SetCanvasGroup(false);
        });
        cardSystem.ExitGame();
    }

    public override void OnPause()
    {
        base.OnPause();
        BtnInteractable(false);

        timer.Pause();
        AdmobManager.Instance.HideBannerView();
        // Covers the cards while another view sits on top.
        cardSystem.CardCover(true);
    }

    public override void OnResume()
    {
        base.OnResume();
        timer.Pause();
        cardSystem.CardCover(false);

        AdmobManager.Instance.ShowBannerView();
        BtnInteractable(true);
    }
    #endregion

    /// <summary>
    /// 该页面的按钮是否可交互
    /// </summary>
    /// <param name="flag"></param>
    void BtnInteractable(bool flag)
    {
        // Sets only CanvasGroup.interactable; visibility and raycast blocking are handled
        // separately by SetCanvasGroup.
        canvasGroup.interactable = flag;
    }

    /// <summary>
    /// 设置CanvasGroup是否可看见、是否能响应射线
    /// </summary>
    /// <param name="active"></param>
    void SetCanvasGroup(bool active)
    {
        // The hidden state sets alpha to 0 and stops blocking raycasts so views beneath get
        // clicks; interactable is left unchanged.
        if (active)
        {
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            canvasGroup.alpha = 0f;
            canvasGroup.blocksRaycasts = false;
        }
    }

    #region 按钮单击事件
    /// <summary>
    /// 暂停按钮点击事件
    /// </summary>
    public void OnPauseBtnClick()
    {
        MusicManager.Instance.Play("button_click");
        UIManager.Instance.Push(UIType.Pause);
    }

    /// <summary>
    /// 洗牌按钮点击事件
    /// </summary>
    public void OnShuffleBtnClick()
    {
        // Clicks within 0.5 s of the last accepted one are ignored; because shuffleLastTime starts
        // at 0, so are clicks in the first half second after startup.
        if (Time.time - shuffleLastTime > 0.5f)
        {
            MusicManager.Instance.Play("button_click");
            if (cardSystem != null)
                cardSystem.Shuffle();
            shuffleLastTime = Time.time;
        }
    }

    /// <summary>
    /// 提示按钮点击事件
    /// </summary>
    public void OnHintBtnClick()
    {
        if (Time.time - hintLastTime > 0.5f)
        {
            MusicManager.Instance.Play("button_click");
            if (cardSystem != null)
            {
                // When Hint returns false, the shuffle button is bounced instead.
                if (!cardSystem.Hint())
                {
                    NoHint();
                }
            }
            hintLastTime = Time.time;
        }
    }

    /// <summary>
    /// 悔棋按钮点击事件
    /// </summary>
    public void OnUndoBtnClick()
    {
        // Undo has no throttle. Each click reverts a move through Revoke and costs 100 points,
        // taken only when the score is at least 100 (a score of 80 stays 80). The undo icon is
        // refreshed even without a CardSystem.
        if (cardSystem != null)
        {
            MusicManager.Instance.Play("button_click");
            cardSystem.Revoke();
            if (dataManager.Score >= 100)
                dataManager.Score -= 100;
            RefreshScore();
            RefreshStep();
        }
        RefreshUndoBtn();
    }

    /// <summary>
    /// 关卡界面按钮点击事件
    /// </summary>
    public void OnBackBtnClick()
    {
        MusicManager.Instance.Play("button_click");
        UIManager.Instance.Pop();
    }

    /// <summary>
    /// 重启当前关卡
    /// </summary>
    public void OnReplayBtnClick()
    {
        MusicManager.Instance.Play("button_click");
        // The reset runs through the Replay message listener registered in RegisterMsg, not by
        // calling Replay directly.
        MessageManager.Instance.SendMessage("Replay", null);
    }

    /// <summary>
    /// 弹Tips领取提示按钮点击事件
    /// </summary>
    public void OnHelpBtnClick()
    {
        MusicManager.Instance.Play("button_click");
        UIManager.Instance.Push(UIType.Tips);
    }
    #endregion
}
