/*
 * Names each view prefab by its Resources path and derives a display name from the last path
 * segment. The static fields serve as dictionary keys in UIManager, where they are compared by
 * reference.
 */
using UnityEngine;

public class UIType
{
    public static readonly UIType Load = new UIType("Prefab/View/LoadView");
    public static readonly UIType Style = new UIType("Prefab/View/StyleView");
    public static readonly UIType Level = new UIType("Prefab/View/LevelView");
    public static readonly UIType Game = new UIType("Prefab/View/GameView");
    public static readonly UIType Pause = new UIType("Prefab/View/PauseView");
    public static readonly UIType Tips = new UIType("Prefab/View/TipsView");
    public static readonly UIType Win = new UIType("Prefab/View/WinView");

    public UIType(string path)
    {
        Path = path;
        // "Prefab/View/LoadView" gives "LoadView"; a path with no slash gives -1 + 1 = 0 and keeps
        // the whole string.
        Name = path.Substring(path.LastIndexOf('/') + 1);
    }

    public string Path { get; private set; }
    public string Name { get; private set; }

    public override string ToString()
    {
        return string.Format("path : {0} name : {1}", Path, Name);
    }
}
