/*
 * Runs the level-select screen. On entry it creates one button per level from a prefab, unlocking
 * levels up to DataManager.completed with their star counts, and on exit or pause it schedules
 * DelayClose to hide the canvas and destroy those buttons. A level click loads that level's layout
 * data and pushes the game view. The OpenNewLevel message plays an unlock animation on the level
 * after the current one, and the Sound message keeps the music icon matched to
 * MusicManager.soundOpen.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class LevelView : UIBase
{
    Button backBtn;
    Button musicBtn;

    Image musicIcon;
    Sprite musicIconOn;
    Sprite musicIconOff;

    Transform levelGroup;
    GameObject levelPrefab;

    void Awake()
    {
        // Components must be found before SetSoundBtnSprite, which writes to musicIcon.
        GetAllComponent();
        SetSoundBtnSprite();

        MessageManager.Instance.AddMsgListener("OpenNewLevel", (p) => OpenNewLevel());
        MessageManager.Instance.AddMsgListener("Sound", (p) => SetSoundBtnSprite());
    }

    public override void Back()
    {
        base.Back();
        if (canvasGroup.interactable)
        {
            UIManager.Instance.Pop();
        }
    }

    /// <summary>
    /// 获取所有组件
    /// </summary>
    void GetAllComponent()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        backBtn = transform.Find("BackBtn").GetComponent<Button>();
        musicBtn = transform.Find("MusicBtn").GetComponent<Button>();

        musicIcon = transform.Find("MusicBtn").GetComponent<Image>();

        levelGroup = transform.Find("Levels/LevelGroup");
        // Loaded once and reused for every level entry that RefreshLevels builds.
        levelPrefab = Resources.Load<GameObject>("Prefab/Level");

        if (backBtn != null)
            backBtn.onClick.AddListener(OnBackBtnClick);
        if (musicBtn != null)
            musicBtn.onClick.AddListener(OnMusicBtnClick);
    }

    /// <summary>
    /// 设置Sound按钮精灵
    /// </summary>
    void SetSoundBtnSprite()
    {
        bool soundFlag = MusicManager.Instance.soundOpen;
        if (soundFlag)
            musicIcon.sprite = Resources.Load<Sprite>("Texture/btn_soundon");
        else
            musicIcon.sprite = Resources.Load<Sprite>("Texture/btn_soundoff");
    }

    /// <summary>
    /// 刷新关卡UI
    /// </summary>
    public void RefreshLevels()
    {
        DataManager dataManager = DataManager.Instance;
        int style = (int)dataManager.style;
        // 总共关数
        int levelCount = dataManager.levelNum;
        // 玩过关数
        int completed = dataManager.completed;

        RectTransform rt = levelGroup.GetComponent<RectTransform>();
        // Integer division: 10 levels give 5 prefab widths, and 9 give 4.
        float width = (levelCount / 2) * Common.levelPrefabWidth;
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

        // Adds new children without clearing old ones; the DelayClose that OnExit and OnPause
        // schedule is what removes them.
        for (int i = 0; i < levelCount; i++)
        {
            GameObject level = Instantiate(levelPrefab, levelGroup);
            // Example: style 1 and index 3 load Texture/layout1_3.
            string spriteAddress = "Texture/layout" + style + "_" + i;
            level.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>(spriteAddress);
            level.name = "Level_" + i;

            // Indices 0 through completed are unlocked, so completed = 2 opens three levels;
            // locked entries keep the prefab's Lock and Black state and get no click handler.
            if (i <= completed)
            {
                // 如果玩过这关
                level.transform.Find("Lock").gameObject.SetActive(false);
                level.transform.Find("Black").gameObject.SetActive(false);
                // 设置星星数
                int starNum;
                // A level with no starDic entry shows no stars; n stars turns on Star_0 up to
                // Star_(n-1).
                if (dataManager.starDic.TryGetValue(i, out starNum))
                {
                    for (int j = 0; j < starNum; j++)
                    {
                        level.transform.Find(string.Format("Star_{0}", j)).gameObject.SetActive(true);
                    }
                }
                // 由于i是共享变量，需要复制到局部变量以避免闭包捕获同一个i
                int levelIndex = i;
                level.GetComponent<Button>().onClick.AddListener(() => OnLevelBtnClick(levelIndex));
            }
        }
    }

    /// <summary>
    /// 打开新关卡
    /// </summary>
    public void OpenNewLevel()
    {
        int level = DataManager.Instance.level;
        // Targets the level after DataManager.level; the null-conditional makes both lookups null
        // when that child does not exist, as after the last level.
        Transform newLevel = transform.Find("Levels/LevelGroup/Level_" + (level + 1));
        GameObject levelLock = newLevel?.Find("Lock").gameObject;
        GameObject levelBlack = newLevel?.Find("Black").gameObject;
        if (levelLock != null)
        {
            // Lock and overlay are shown first so the delayed animation below has something to
            // remove.
            levelLock.SetActive(true);
            levelBlack.SetActive(true);
            StartCoroutine(DelayOpenNewLevel(levelLock, levelBlack));
        }
    }

    IEnumerator DelayOpenNewLevel(GameObject levelLock, GameObject levelBlack)
    {
        // Waits 0.3 s, then shrinks the lock to zero over 1 s before hiding both objects.
        yield return new WaitForSeconds(0.3f);

        levelLock.transform.DOScale(0, 1).OnComplete(() =>
        {
            levelLock.SetActive(false);
            levelBlack.SetActive(false);
        });
    }

    #region LevelView : UIBase
    /// <summary>
    /// 进入关卡视图
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        SetCanvasGroup(true);

        GetComponent<Image>().sprite = ResourceManager.Instance.GetStyleResource("StyleBG");
        RefreshLevels();
        // Buttons become interactable only after the 0.3 s slide-in.
        transform.DOLocalMoveX(0, 0.3f).OnComplete(() =>
        {
            BtnInteractable(true);
        });
    }

    /// <summary>
    /// 退出关卡视图
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        BtnInteractable(false);

        transform.DOLocalMoveX(Screen.width, 0.3f);
        // The canvas is hidden and the level entries are destroyed after Common.viewDelay.
        Invoke("DelayClose", Common.viewDelay);
    }

    public override void OnPause()
    {
        base.OnPause();
        BtnInteractable(false);
        // Unlike OnExit there is no slide, but the view is cleared after the same delay.
        Invoke("DelayClose", Common.viewDelay);
    }

    /// <summary>
    /// 延时关闭物体
    /// </summary>
    void DelayClose()
    {
        SetCanvasGroup(false);
        // Destroy会在该帧后被调用，需要foreach由Transform迭代器处理
        foreach (Transform child in levelGroup)
        {
            Destroy(child.gameObject);
        }
    }

    public override void OnResume()
    {
        base.OnResume();
        BtnInteractable(true);
        // Rebuilds the level entries so they reflect current DataManager progress.
        RefreshLevels();
        SetCanvasGroup(true);
    }
    #endregion

    /// <summary>
    /// 该页面的按钮是否可交互
    /// </summary>
    /// <param name="flag"></param>
    void BtnInteractable(bool flag)
    {
        canvasGroup.interactable = flag;
    }

    /// <summary>
    /// 设置CanvasGroup是否可看见、是否能响应射线
    /// </summary>
    /// <param name="active"></param>
    void SetCanvasGroup(bool active)
    {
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
    /// 关卡界面按钮点击事件
    /// </summary>
    public void OnBackBtnClick()
    {
        MusicManager.Instance.Play("button_click");
        UIManager.Instance.Pop();
    }

    /// <summary>
    /// Sound打开或关闭音效点击事件
    /// </summary>
    public void OnMusicBtnClick()
    {
        // Only sends the Sound message; the icon updates through the listener registered in Awake,
        // which reads MusicManager.soundOpen.
        MessageManager.Instance.SendMessage("Sound", null);
    }

    /// <summary>
    /// 进入某一关卡点击事件
    /// </summary>
    /// <param name="level"></param>
    public void OnLevelBtnClick(int level)
    {
        MusicManager.Instance.Play("button_click");
        // Layout data for the chosen index is loaded before the game view is pushed.
        DataManager.Instance.LoadLayoutData(level);
        UIManager.Instance.Push(UIType.Game);
    }
    #endregion
}
