/*
 * Base for view components driven by UIManager's stack: OnEnter on push, OnPause and OnResume as
 * views above it come and go, and OnExit on pop.
 */
using UnityEngine;

public class UIBase : MonoBehaviour
{
    [HideInInspector]
    public CanvasGroup canvasGroup;

    public virtual void OnEnter()
    { }

    public virtual void OnExit()
    { }

    public virtual void OnPause()
    { }

    public virtual void OnResume()
    { }

    public virtual void Back()
    { }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
