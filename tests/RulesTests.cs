/*
 * Checks DataManager, Timing and MessageManager directly, without starting the game. The base
 * constructor has already reset Host to the temporary folder, so the "Save" file each DataManager
 * writes lands there. Each season keeps one line in "Save": its level count, a semicolon, then one
 * star count per cleared level.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class RulesTests : Game
{
    string SaveLine(int season)
    {
        return File.ReadAllLines(Path.Combine(save, "Save"))[season];
    }

    [Fact]
    public void StarThresholdsAreStrict()
    {
        DataManager data = new DataManager();
        data.TotalScore = 1000;
        // With TotalScore 1000, more than 900 gives three stars, more than 800 two and more than
        // 700 one, so 901 earns 3 but 900 only 2.
        int[] stars = new int[] { 1000, 901, 900, 801, 800, 701, 700, 0 };
        int[] expected = new int[] { 3, 3, 2, 2, 1, 1, 0, 0 };
        for (int i = 0; i < stars.Length; i++)
        {
            data.Score = stars[i];
            Assert.Equal(expected[i], data.CalculateStar());
        }
    }

    [Fact]
    public void FreshSaveFolderGetsLevelCounts()
    {
        new DataManager();
        Assert.Equal(new[] { "40;", "42;", "42;", "42;" }, File.ReadAllLines(Path.Combine(save, "Save")));
    }

    [Fact]
    public void WinsAndReplaysWriteTheSaveLine()
    {
        DataManager data = new DataManager();
        data.StyleSelect(StyleType.Summer);
        data.TotalScore = 1000;
        data.LoadLayoutData(0);
        data.Score = 850;
        data.RefreshSaveInfo();
        Assert.Equal("42;2", SaveLine(1));
        Assert.Equal(1, data.completed);

        data.SaveCurrentData(new System.Text.StringBuilder("0"));
        data.Score = 750;
        data.RefreshSaveInfo();
        // A lower score keeps the stored two stars and a higher one raises them, and no "Summer"
        // file is left after the refresh even though the board was just saved.
        Assert.Equal("42;2", SaveLine(1));
        Assert.False(File.Exists(Path.Combine(save, "Summer")));
        data.Score = 950;
        data.RefreshSaveInfo();
        Assert.Equal("42;3", SaveLine(1));

        data.LoadLayoutData(1);
        data.Score = 0;
        data.RefreshSaveInfo();
        // Level 1's 0 stars are appended, and starDic maps each level to its stars.
        Assert.Equal("42;3,0", SaveLine(1));
        Assert.Equal(new Dictionary<int, int> { { 0, 3 }, { 1, 0 } }, data.starDic);
    }

    [Fact]
    public void StyleSelectReadsItsSeasonsLine()
    {
        File.WriteAllText(Path.Combine(save, "Save"), "40;3,2\n42;\n42;\n42;1");
        DataManager data = new DataManager();
        data.StyleSelect(StyleType.Winter);
        // levelNum and completed come from the chosen line: "40;3,2" gives 40 levels, 2 done and
        // level 1 with 2 stars, while an empty list gives 0 and no stars.
        Assert.Equal(42, data.levelNum);
        Assert.Equal(1, data.completed);
        data.StyleSelect(StyleType.Spring);
        Assert.Equal(40, data.levelNum);
        Assert.Equal(2, data.completed);
        Assert.Equal(2, data.starDic[1]);
        data.StyleSelect(StyleType.Summer);
        Assert.Equal(0, data.completed);
        Assert.Empty(data.starDic);
    }

    [Fact]
    public void TimingTicksPausesAndFormats()
    {
        Host.Run(Host.FrameTime);
        Timing timing = new Timing(1f);
        Assert.False(timing.Tick());
        Assert.Equal(0, timing.GetTime());

        timing.Start();
        timing.SetTime(0.99f);
        // With an interval of 1 and time set to 0.99, the first Tick reports crossing the mark and
        // the next does not.
        Assert.True(timing.Tick());
        Assert.False(timing.Tick());
        timing.Pause();
        float paused = timing.GetTime();
        Assert.False(timing.Tick());
        Assert.Equal(paused, timing.GetTime());
        // A second Pause resumes, and time grows again on the next Tick.
        timing.Pause();
        timing.Tick();
        Assert.True(timing.GetTime() > paused);

        timing.SetTime(65);
        // Under an hour the format is m:ss; 3725 s is 1 h 2 min 5 s, shown as h:mm:ss.
        Assert.Equal("1:05", timing.Format());
        timing.SetTime(3725);
        Assert.Equal("1:02:05", timing.Format());
    }

    [Fact]
    public void MessagesReachTheirListenersUntilRemoved()
    {
        MessageManager messages = new MessageManager();
        List<string> heard = new List<string>();
        MessageManager.DelMessageDelivery first = kv => heard.Add("first " + (kv == null ? "null" : kv.Values));
        messages.AddMsgListener(Msg.Sound, first);
        messages.AddMsgListener(Msg.Sound, kv => heard.Add("second"));
        messages.SendMessage(Msg.Sound, new KeyValuesUpdate("k", 7));
        messages.SendMessage(Msg.Sound, null);
        messages.RemoveMsgListener(Msg.Sound, first);
        messages.SendMessage(Msg.Sound, null);
        messages.SendMessage(Msg.Refresh, null);
        // Listeners run in the order they were added and a null payload reaches them as null. The
        // removed listener hears nothing more, and a message with no listeners adds nothing.
        Assert.Equal(new[] { "first 7", "second", "first null", "second", "second" }, heard);
    }
}
