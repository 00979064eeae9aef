/*
 * Stand-in for the Unity player. It does the scene's part in code, a Canvas and a GameController
 * object with an AudioSource, whose Awake starts the game, then reads typed commands until end of
 * input or Application.Quit:
 *   show            prints the screen: each visible object under the Canvas, its text and sprite
 *   click PATH      taps the object at PATH under the Canvas, e.g. StyleView/BG/Spring
 *   key escape      presses Escape for one frame
 *   wait SECONDS    runs frames for that long
 * The save folder is the first argument, or season-tiles in the user's local data folder.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        string save = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "season-tiles");
        Directory.CreateDirectory(save);
        Host.Reset(save);
        Transform canvas = new GameObject("Canvas").transform;
        GameObject controller = new GameObject("GameController");
        controller.AddComponent<AudioSource>();
        controller.AddComponent<GameController>();

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "";
            string argument = words.Length > 1 ? words[1] : "";
            if (command == "show")
            {
                Show(canvas, 0);
            }
            else if (command == "click")
            {
                Transform target = canvas.Find(argument);
                Console.WriteLine(Host.Click(target == null ? null : target.gameObject) ? "tapped " + argument : "tap refused: " + argument);
                Host.Run(Host.FrameTime);
            }
            else if (command == "key" && argument == "escape")
            {
                Host.PressKey(KeyCode.Escape);
                Host.Run(Host.FrameTime);
            }
            else if (command == "wait" && float.TryParse(argument, out float seconds))
            {
                Host.Run(seconds);
            }
            else if (command != "")
            {
                Console.WriteLine("commands: show | click PATH | key escape | wait SECONDS");
            }
        }
    }

    // An object is shown when it is active and none of its CanvasGroups is at alpha 0.
    static void Show(Transform parent, int depth)
    {
        foreach (Transform child in parent)
        {
            GameObject o = child.gameObject;
            CanvasGroup group = o.GetComponent<CanvasGroup>();
            if (!o.activeSelf || (group != null && group.alpha == 0))
            {
                continue;
            }
            Text text = o.GetComponent<Text>();
            Image image = o.GetComponent<Image>();
            Console.WriteLine(new string(' ', depth * 2) + o.name + (text != null ? " \"" + text.text + "\"" : "") + (image != null && image.sprite != null ? " [" + image.sprite.name + "]" : ""));
            Show(child, depth + 1);
        }
    }
}
