/*
 * Shows the theme-selection screen. Each of the four season buttons records its StyleType in
 * DataManager and ResourceManager, then pushes the Level screen. LateUpdate polls Escape every
 * frame and forwards it to whichever view is on top of the stack. Hiding only changes the
 * CanvasGroup, so this object stays active and keeps forwarding Escape for other views. Input is
 * enabled only after the panel's 0.3 s slide. On exit or pause, input stops at once and the screen
 * is hidden 0.3 s later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class StyleView : UIBase
{
    private Transform stylePanel; //stylepanel面板
    private Button[] styleBtn; //主题按钮

    private void Awake()
    {
        GetAllComponent();
    }

    //游戏退出
    private void LateUpdate()
    {
        // The key goes to the top view's Back, not to this view, which is how the other screens
        // get Escape handling.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Singleton<UIManager>.Instance.Peek().Back();
        }
    }

    public override void Back()
    {
        // The app quits only while this screen is interactable, meaning it is on top and its slide
        // has finished. Otherwise Escape does nothing here.
        if (canvasGroup.interactable == true)
        {
            Application.Quit();
        }
    }

    //得到风格界面的所有按钮:主题按钮
    private void GetAllComponent()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        stylePanel = transform.Find("BG");
        if (stylePanel == null)
        {
            // Awake fails early if BG is missing, since every tween uses it. The button Finds
            // below have no such guard.
            throw new Exception("StylePanl No Found");
        }

        // Each listener passes its StyleType explicitly, so the array index is not what picks the
        // theme.
        styleBtn = new Button[4];
        styleBtn[0] = transform.Find("BG/Spring").GetComponent<Button>();
        styleBtn[1] = transform.Find("BG/Summer").GetComponent<Button>();
        styleBtn[2] = transform.Find("BG/Autumn").GetComponent<Button>();
        styleBtn[3] = transform.Find("BG/Winter").GetComponent<Button>();

        if(styleBtn[0] != null)
        {
            styleBtn[0].onClick.AddListener(() =>
            {
                OnStyleBtnClick(StyleType.Spring);
            });
        }

        if (styleBtn[1] != null)
        {
            styleBtn[1].onClick.AddListener(() =>
            {
                OnStyleBtnClick(StyleType.Summer);
            });
        }

        if (styleBtn[2] != null)
        {
            styleBtn[2].onClick.AddListener(() =>
            {
                OnStyleBtnClick(StyleType.Autumn);
            });
        }

        if (styleBtn[3] != null)
        {
            styleBtn[3].onClick.AddListener(() =>
            {
                OnStyleBtnClick(StyleType.Winter);
            });
        }
    }

    //风格界面的状态默认进入方法
    public override void OnEnter()
    {
        base.OnEnter();

        // BG slides to local x 0 over 0.3 s. OnExit and OnPause never move it back, so only the
        // first entry visibly slides, but input still waits the full 0.3 s each time.
        stylePanel.DOLocalMoveX(0, 0.3f).OnComplete(delegate ()
        {
            BtnInteractable(true);
        });
    }

    //风格界面的状态默认退出方法
    public override void OnExit()
    {
        base.OnExit();
        BtnInteractable(false);
        // Invoke looks the method up by name. The 0.3 s delay matches the slide duration, and
        // renaming DelayClose would silently break the hide.
        Invoke("DelayClose", Common.viewDelay);
    }

    //风格界面的状态默认暂停方法
    public override void OnPause()
    {
        base.OnPause();
        BtnInteractable(false);
        Invoke("DelayClose", Common.viewDelay);
    }

    //游戏延迟关闭（将组件隐藏）
    private void DelayClose()
    {
        SetCanvasGroup(false);
    }

    //风格界面的状态默认恢复方法
    public override void OnResume()
    {
        base.OnResume();
        // Resume shows the screen and enables input at once, with no slide.
        SetCanvasGroup(true);
        BtnInteractable(true);
    }

    //控制交互
    private void BtnInteractable(bool flag)
    {
        canvasGroup.interactable = flag;
    }

    //隐藏或显示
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

    public void OnStyleBtnClick(StyleType style)
    {
        Singleton<MusicManager>.Instance.Play("tap");
        // Both managers are set before Level is pushed, so the new screen opens with the chosen
        // theme's data and sprites.
        Singleton<DataManager>.Instance.StyleSelect(style);
        Singleton<ResourceManager>.Instance.StyleSelect(style);
        //入栈级别界面
        Singleton<UIManager>.Instance.Push(UIType.Level);
    }
}
