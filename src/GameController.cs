/*
 * Creates the shared managers at startup, with DataManager before AdmobManager because
 * AdmobManager's constructor reads the ad flag. It then initialises ads with the canvas scale and
 * shows the style view one second later.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    private void Awake()
    {
        Singleton<UIManager>.Create();
        Singleton<DataManager>.Create();
        Singleton<ResourceManager>.Create();
        Singleton<MessageManager>.Create();
        Singleton<MusicManager>.Create();
        Singleton<AdmobManager>.Create();

        RectTransform canvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();
        float scale = canvasRect.localScale.x;
        Singleton<AdmobManager>.Instance.Init(scale);
        Invoke("DelayPushView", 1);
    }

    private void DelayPushView()
    {
        Singleton<UIManager>.Instance.Push(UIType.Style);
    }
}
