/*
 * Works as the start-up view: entering it waits one second and then pushes the style view, and
 * exiting or pausing it deactivates its GameObject.
 */
using System.Collections;
using UnityEngine;

public class LoadView : UIBase
{
    #region UIBase
    public override void OnEnter()
    {
        base.OnEnter();
        StartCoroutine(LoadWaitMainView());
    }

    public override void OnExit()
    {
        base.OnExit();
        gameObject.SetActive(false);
    }

    public override void OnPause()
    {
        base.OnPause();
        gameObject.SetActive(false);
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void Back()
    {
        base.Back();
        // Back on this view quits the application.
        Application.Quit();
    }
    #endregion
    /// <summary>
    /// 加载游戏
    /// </summary>
    private IEnumerator LoadWaitMainView()
    {
        yield return new WaitForSeconds(1.0f);

        UIManager.Instance.Push(UIType.Style);
    }
}
