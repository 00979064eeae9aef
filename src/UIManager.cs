/*
 * Keeps one instantiated view per UIType under the scene's "Canvas" object, plus a stack of active
 * views. Push pauses the current top, then fetches or creates the requested view and enters it.
 * Pop exits the top view and resumes the one beneath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIManager
{
    public static UIManager Instance => Singleton<UIManager>.Instance;

    private Dictionary<UIType, GameObject> _UIDic = new Dictionary<UIType, GameObject>();

    private Stack<UIBase> _UIStack = new Stack<UIBase>();

    private Transform canvas;

    public UIManager()
    {
        canvas = GameObject.Find("Canvas").transform;
    }

    public GameObject GetSingleView(UIType type)
    {
        // A destroyed Unity object compares equal to null, so a view destroyed elsewhere is
        // created again here.
        if(_UIDic.ContainsKey(type) == false || _UIDic[type] == null)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(type.Path), canvas);
            go.name = type.Name;
            _UIDic.AddOrReplace(type, go);

            return go;
        }

        return _UIDic[type];
    }

    public void DestroySingleView(UIType type)
    {
        if (_UIDic.ContainsKey(type) == false)
            return;

        if(_UIDic[type] == null)
        {
            _UIDic.Remove(type);
            return;
        }

        GameObject.Destroy(_UIDic[type]);
        _UIDic.Remove(type);
    }

    public void Push(UIType type)
    {
        if(_UIStack.Count != 0)
        {
            _UIStack.Peek().OnPause();
        }

        // Pushing a type already on the stack pushes the same cached instance a second time.
        UIBase ui = GetSingleView(type).GetComponent<UIBase>();
        _UIStack.Push(ui);

        ui.OnEnter();
    }

    public void Pop()
    {
        if(_UIStack.Count != 0)
        {
            _UIStack.Pop().OnExit();
        }

        if(_UIStack.Count != 0)
        {
            _UIStack.Peek().OnResume();
        }
    }

    public void Pop(int count)
    {
        // Views removed in this loop get OnExit but no OnResume; only the view left on top is
        // resumed.
        for(int i = 0; i < count; i++)
        {
            if(_UIStack.Count != 0)
            {
                _UIStack.Pop().OnExit();
            }
        }

        if (_UIStack.Count != 0)
        {
            _UIStack.Peek().OnResume();
        }
    }

    public UIBase Peek()
    {
        // Unlike Pop, this throws InvalidOperationException on an empty stack.
        return _UIStack.Peek();
    }
}
