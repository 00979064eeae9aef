/*
 * Shows the pause menu as a layer on the UIManager stack. On enter it reskins its buttons for the
 * current theme, shows the current level's thumbnail and name, scales the middle panel in and
 * shows a banner ad. Every state hook switches input on or off at once. When leaving, the
 * CanvasGroup is hidden only after the 0.2 s shrink, so the panel stays visible while it animates.
 * The buttons either pop this layer, pop two layers, or post Sound and Replay through
 * MessageManager. The sound button's sprite is re-read from MusicManager.soundOpen whenever a
 * Sound message arrives, whoever sends it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class PauseView : UIBase
{
    private Button musicBtn; // 背景音乐开关按钮
    private Button helpBtn; // 游戏帮助按钮
    private Button menuBtn; //回到游戏开始界面按钮
    private Button replayBtn; // 重来按钮
    private Button startBtn; // 开始继续按钮
    private Image levelImage; // 关卡图标
    private Text levelText; // 关卡描述
    private Transform midPanel; //中间小菜单面板

    private void Awake()
    {
        // This must run first, because the Sound listener and every state hook use the buttons and
        // canvasGroup it caches.
        GetAllComponent();

        //添加开关切换信息监听
        Singleton<MessageManager>.Instance.AddMsgListener("Sound", delegate (KeyValuesUpdate p)
        {
            //修改开关UI
            SetSoundBtnSprite();
        });
    }

    //继续游戏
    public override void Back()
    {
        base.Back();
        // Back only pops while the view is interactable, so Escape is ignored during the close or
        // pause shrink, when input is already off.
        if (canvasGroup.interactable)
        {
            Singleton<UIManager>.Instance.Pop();
        }
    }

    //游戏暂停界面的所有按钮
    private void GetAllComponent()
    {
        midPanel = transform.Find("BG");

        //游戏暂停界面的组件
        canvasGroup = GetComponent<CanvasGroup>();
        // The Find paths are relative to this object. A missing child makes GetComponent throw
        // here, so the null checks below only cover a child that exists without a Button.
        musicBtn = transform.Find("BG/MusicBtn").GetComponent<Button>();
        helpBtn = transform.Find("BG/HelpBtn").GetComponent<Button>();
        menuBtn = transform.Find("BG/MenuBtn").GetComponent<Button>();
        replayBtn = transform.Find("BG/ReplayBtn").GetComponent<Button>();
        startBtn = transform.Find("BG/StartBtn").GetComponent<Button>();
        levelImage = transform.Find("BG/Mid/Level").GetComponent<Image>();
        levelText = transform.Find("BG/Mid/LevelDesc").GetComponent<Text>();

        if (musicBtn != null)
            musicBtn.onClick.AddListener(OnMusicBtnClick);

        if (helpBtn != null)
            helpBtn.onClick.AddListener(OnHelpBtnClick);

        if (menuBtn != null)
            menuBtn.onClick.AddListener(OnMenuBtnClick);

        if (replayBtn != null)
            replayBtn.onClick.AddListener(OnReplayBtnClick);

        // The Start button resumes play by popping this layer.
        if (startBtn != null)
            startBtn.onClick.AddListener(OnBackBtnClick);
    }

    //刷新所有按钮
    private void RefreshBtnSprite()
    {
        ResourceManager rm = Singleton<ResourceManager>.Instance;

        SetSoundBtnSprite();
        // Sprites come from ResourceManager's current style and are reloaded on every OnEnter, so
        // they follow a theme chosen since the last visit.
        helpBtn.GetComponent<Image>().sprite = rm.GetStyleResource("Help");
        menuBtn.GetComponent<Image>().sprite = rm.GetStyleResource("Menu");
        replayBtn.GetComponent<Image>().sprite = rm.GetStyleResource("Replay");
        startBtn.GetComponent<Image>().sprite = rm.GetStyleResource("Start");
    }

    private void RefreshLevel()
    {
        DataManager data = Singleton<DataManager>.Instance;

        StyleType style = data.style;
        int level = data.level;
        // The path uses the enum's ordinal and the zero-based level, while the label adds one. For
        // example, Autumn level 4 loads Texture/layout2_4 and shows Autumn5.
        string tex = "Texture/layout" + (int)style + "_" + level;

        levelImage.sprite = Resources.Load<Sprite>(tex);
        levelText.text = style.ToString() + (level + 1);
    }

    //刷新背景音乐按钮
    private void SetSoundBtnSprite()
    {
        if (Singleton<MusicManager>.Instance.soundOpen == true)
        {
            musicBtn.GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.GetStyleResource("Sound");
        }
        else
        {
            musicBtn.GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.GetStyleResource("SoundOff");
        }
    }

    //游戏暂停界面的状态默认进入方法
    public override void OnEnter()
    {
        base.OnEnter();
        // Input is enabled before the tween, so the buttons respond while the panel is still
        // growing from scale 0.
        BtnInteractable(true);
        RefreshBtnSprite();
        RefreshLevel();
        SetCanvasGroup(true);
        midPanel.DOKill();
        midPanel.DOScale(1.0f, 0.2f);

        //显示广告
        Singleton<AdmobManager>.Instance.ShowBannerView();
    }

    //游戏暂停界面的状态默认退出方法
    public override void OnExit()
    {
        base.OnExit();
        BtnInteractable(false);

        // Alpha and raycast blocking drop only in OnComplete, so the shrink stays visible after
        // input is already off.
        midPanel.DOScale(0f, 0.2f).OnComplete(delegate ()
        {
            SetCanvasGroup(false);
        });

    }

    //游戏暂停界面的状态默认暂停方法
    public override void OnPause()
    {
        base.OnPause();
        BtnInteractable(false);

        midPanel.DOScale(0f, 0.2f).OnComplete(delegate ()
        {
            SetCanvasGroup(false);
        });

    }

    //游戏暂停界面的状态默认恢复方法
    public override void OnResume()
    {
        // Unlike OnEnter, this does not refresh the sprites, level image or ad. It shows what the
        // last OnEnter set.
        base.OnResume();
        BtnInteractable(true);
        SetCanvasGroup(true);
        midPanel.DOScale(1.0f, 0.2f);
    }

    //游戏暂停界面的交互管理
    private void BtnInteractable(bool flag)
    {
        canvasGroup.interactable = flag;
    }

    //游戏暂停界面隐藏/显示设置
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

    //背景音乐开关按钮调用方法
    public void OnMusicBtnClick()
    {
        // This plays no click sound. The button image changes only through the Sound listener
        // registered in Awake.
        Singleton<MessageManager>.Instance.SendMessage("Sound", null);
    }

    //游戏帮助按钮调用方法
    public void OnHelpBtnClick()
    {
        // The pause layer is popped before Tips is pushed, so Tips sits on whatever was under this
        // menu rather than on top of it.
        Singleton<MusicManager>.Instance.Play("button_click");

        //关闭暂停菜单界面
        Singleton<UIManager>.Instance.Pop();

        //入栈游戏帮助界面
        Singleton<UIManager>.Instance.Push(UIType.Tips);
    }

    //主菜单按钮调用方法
    public void OnMenuBtnClick()
    {
        // Pop(2) removes this layer and the one beneath it in a single call.
        Singleton<MusicManager>.Instance.Play("button_click");

        //出栈暂停界面和游戏界面
        Singleton<UIManager>.Instance.Pop(2);
    }

    //重来按钮
    public void OnReplayBtnClick()
    {
        // The layer is popped before Replay is posted, so listeners receive the message with this
        // menu already closed.
        Singleton<MusicManager>.Instance.Play("button_click");

        //关闭暂停菜单界面
        Singleton<UIManager>.Instance.Pop();

        //发送消息，重来
        Singleton<MessageManager>.Instance.SendMessage("Replay", null);
    }

    //继续游戏调用方法
    public void OnBackBtnClick()
    {
        Singleton<MusicManager>.Instance.Play("button_click");

        //关闭暂停菜单界面
        Singleton<UIManager>.Instance.Pop();
    }
}
