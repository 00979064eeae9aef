/*
 * Base for the end-to-end tests. Each test object gets a new temporary save folder, and Host.Reset
 * points the game at it when the object is built and again on Dispose, which then deletes the
 * folder. Start builds the Canvas and GameController objects and runs the game for 1.1 seconds.
 * The helpers then find, tap and escape screens under that canvas.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does, in a fresh save folder, and taps through its screens.
public abstract class Game : IDisposable
{
    protected readonly string save = Directory.CreateTempSubdirectory().FullName;
    protected Transform canvas;

    protected Game()
    {
        Host.Reset(save);
    }

    protected void Start()
    {
        canvas = new GameObject("Canvas").transform;
        GameObject controller = new GameObject("GameController");
        controller.AddComponent<AudioSource>();
        controller.AddComponent<GameController>();
        Host.Run(1.1f);
    }

    protected Transform Find(string path)
    {
        return canvas.Find(path);
    }

    protected bool Click(string path, float wait = 0.4f)
    {
        Transform target = canvas.Find(path);
        // Returns Host.Click's result, which tests assert false for a button that can't be tapped,
        // such as the hint button behind the pause menu.
        bool tapped = Host.Click(target == null ? null : target.gameObject);
        Host.Run(wait);
        return tapped;
    }

    protected void Escape()
    {
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.4f);
    }

    protected UIBase Top
    {
        get { return UIManager.Instance.Peek(); }
    }

    protected void OpenLevel(string season, int level)
    {
        Click("StyleView/BG/" + season);
        Click("LevelView/Levels/LevelGroup/Level_" + level);
    }

    public void Dispose()
    {
        Host.Reset(save);
        Directory.Delete(save, true);
    }
}
