/*
 * Shows the help screen. It is pushed from the pause menu and closed by its back button or Escape,
 * both of which pop it. On enter it reskins its own background with the theme's StyleBG sprite and
 * shows itself. It then scales the whole object to 1 over 0.3 s and enables input only when that
 * finishes. Exit and pause turn input off at once and hide the CanvasGroup after scaling to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class TipsView : UIBase
{
    private Button backBtn; // 返回按钮

    private void Awake()
    {
        GetAllComponent();
    }

    //背景按钮或退出键调用方法
    public override void Back()
    {
        base.Back();
        // Back is ignored until the scale-in completes, so a quick Escape cannot pop the screen
        // early or during the close.
        if (canvasGroup.interactable)
        {
            Singleton<UIManager>.Instance.Pop();
        }
    }

    //游戏帮助界面的所有按钮
    private void GetAllComponent()
    {
        //游戏帮助界面的组件
        canvasGroup = GetComponent<CanvasGroup>();
        // If BackBtn is missing, GetComponent throws before the null check below.
        backBtn = transform.Find("BackBtn").GetComponent<Button>();

        if (backBtn != null)
            backBtn.onClick.AddListener(OnBackBtnClick);
    }

    //游戏帮助界面状态的默认进入方法
    public override void OnEnter()
    {
        base.OnEnter();

        //设置游戏背景
        gameObject.GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.GetStyleResource("StyleBG");

        // The background sprite is fetched on every entry, so it follows whatever theme is
        // current.
        SetCanvasGroup(true);
        transform.DOKill();
        transform.DOScale(1.0f, 0.3f).OnComplete(delegate ()
        {
            BtnInteractable(true);
        });
    }

    //游戏帮助界面状态的默认退出方法
    public override void OnExit()
    {
        base.OnExit();
        BtnInteractable(false);

        transform.DOScale(0f, 0.3f).OnComplete(delegate ()
        {
            SetCanvasGroup(false);
        });
    }

    //游戏帮助界面状态的默认暂停方法
    public override void OnPause()
    {
        base.OnPause();
        BtnInteractable(false);

        transform.DOScale(0f, 0.3f).OnComplete(delegate ()
        {
            SetCanvasGroup(false);
        });
    }

    //游戏帮助界面状态的默认恢复方法
    public override void OnResume()
    {
        base.OnResume();
        // Resume shows the screen immediately but waits for the scale-in before enabling input, as
        // OnEnter does.
        SetCanvasGroup(true);
        transform.DOScale(1.0f, 0.3f).OnComplete(delegate ()
        {
            BtnInteractable(true);
        });
    }

    //游戏帮助界面的交互管理
    private void BtnInteractable(bool flag)
    {
        canvasGroup.interactable = flag;
    }

    //游戏帮助界面隐藏/显示设置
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

    //游戏帮助界面的关闭按钮调用方法
    public void OnBackBtnClick()
    {
        Singleton<MusicManager>.Instance.Play("button_click");

        //关闭帮助界面
        Singleton<UIManager>.Instance.Pop();
    }
}
