/*
 * Plays Spring levels through the real screens. Play writes a save that unlocks the wanted level,
 * starts the game, opens the level and keeps the board's CardSystem. Tiles are addressed by
 * column, row and layer, matching names such as "12_3_1". Level 0 has fourteen: columns 2 to 12
 * and rows 1 and 3 on layer 0, plus 2_1_1 and 12_3_1 on layer 1. Kinds overwrites the random deal
 * so a test knows which tiles match, and Tap clicks with no wait so taps land back to back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : Game
{
    CardSystem board;

    void Play(int level = 0)
    {
        if (level > 0)
        {
            // Gives every earlier Spring level three stars so that level `level` is unlocked;
            // Play(2) writes "40;3,3" and leaves the other three season lines empty.
            File.WriteAllText(Path.Combine(save, "Save"), "40;" + string.Join(",", Enumerable.Repeat(3, level)) + "\n42;\n42;\n42;");
        }
        Start();
        OpenLevel("Spring", level);
        board = Find("GameView").GetComponent<CardSystem>();
    }

    Card Tile(int col, int row, int layer = 0)
    {
        return board.GetCard(new Vector3(col, row, layer));
    }

    List<Card> Tiles(bool free = false)
    {
        // Only tiles still Active count; with free set, a tile must also report CanClick.
        return Find("GameView/CardPile").Cast<Transform>().Select(t => t.GetComponent<Card>()).Where(c => c.Active && (c.CanClick || !free)).ToList();
    }

    string Text(string info)
    {
        return Find("GameView/Info/" + info + "/Value").GetComponent<Text>().text;
    }

    void Tap(Card card)
    {
        // With a wait of 0 the taps follow each other at once, and the tile counts checked
        // straight after show that a match takes effect without running the game further.
        Click("GameView/CardPile/" + card.name, 0);
    }

    Card[] MatchAPair()
    {
        // Takes the first kind with at least two free tiles; First throws if there is none, so
        // callers need a free pair on the board.
        Card[] pair = Tiles(true).GroupBy(c => c.Id).First(g => g.Count() > 1).Take(2).ToArray();
        Tap(pair[0]);
        Tap(pair[1]);
        return pair;
    }

    // Two free pairs, matched in turn; the second is returned.
    Card[] MatchTwoPairs()
    {
        // Pairs 2_1_1 with 12_1 and 2_3 with 12_3_1, all four free when level 0 opens.
        Kinds(Tile(2, 1, 1), Tile(12, 1), Tile(2, 3), Tile(12, 3, 1));
        Tap(Tile(2, 1, 1));
        Tap(Tile(12, 1));
        Tap(Tile(2, 3));
        Tap(Tile(12, 3, 1));
        // Fetched again by position: GetCard still finds a matched tile, which lets the undo tests
        // check that it comes back Active.
        return new[] { Tile(2, 3), Tile(12, 3, 1) };
    }

    // Every tile gets a kind of its own, but for the pairs given.
    void Kinds(params Card[] pairs)
    {
        // Ids run 0, 1, 2 in pile order, so no two tiles match; each given pair then copies its
        // first tile's Id onto the second. Pairs can chain: (a, b, b, c) makes a, b and c one
        // kind.
        int id = 0;
        foreach (Card c in Tiles())
        {
            c.SetCardType(id++);
        }
        for (int i = 0; i < pairs.Length; i += 2)
        {
            pairs[i + 1].SetCardType(pairs[i].Id);
        }
    }

    [Fact]
    public void ALevelOpensDealtInPairs()
    {
        Play();
        Assert.Equal(14, Tiles().Count);
        // Every kind appears an even number of times, so the whole deal can be cleared.
        Assert.All(Tiles().GroupBy(c => c.Id), g => Assert.True(g.Count() % 2 == 0));
        // The free tiles are the uncovered row ends 12_1 and 2_3 and the two layer-1 tiles, which
        // cover 2_1 and 12_3.
        Assert.Equal(new[] { "12_1_0", "12_3_1", "2_1_1", "2_3_0" }, Tiles(true).Select(c => c.name).OrderBy(n => n));
        Assert.Equal("Score: 0", Text("Score"));
        Assert.Equal("Time: 0:00", Text("Time"));
        Assert.Equal("Available: " + board.CalculateStep(), Text("Step"));
        Assert.True(board.CalculateStep() >= 1);
    }

    [Fact]
    public void TappingAFreePairOfOneKindRemovesIt()
    {
        Play();
        // Makes two pairs: 2_1_1 with 12_1, and 2_3 with 4_1. 4_1 sits between 2_1 and 6_1 and
        // can't be tapped, and 12_3_1 matches nothing, so the next three taps remove no tile.
        Kinds(Tile(2, 1, 1), Tile(12, 1), Tile(2, 3), Tile(4, 1));
        Tap(Tile(2, 3));
        Tap(Tile(4, 1));
        Tap(Tile(12, 3, 1));
        Assert.Equal(14, Tiles().Count);

        Tap(Tile(2, 1, 1));
        Tap(Tile(12, 1));
        Assert.Equal(12, Tiles().Count);
        Assert.False(Tile(2, 1, 1).gameObject.activeSelf);
        Assert.Equal("Score: 100", Text("Score"));
        // 2_3's partner 4_1 is still hemmed in by 2_1 and 6_1, so no pair is free.
        Assert.Equal("Available: 0", Text("Step"));
        Host.Run(1.1f);
        Assert.Equal("Time: 0:01", Text("Time"));
        Assert.IsType<GameView>(Top);
    }

    [Fact]
    public void ShuffleDealsTheRestAgainWithAFreePair()
    {
        Play();
        MatchAPair();
        // Every kind is distinct now, so no free pair exists before the shuffle; the shuffle must
        // still leave one.
        Kinds();
        Click("GameView/LeftButtons/ShuffleBtn");
        Assert.Equal(12, Tiles().Count);
        Assert.True(board.CalculateStep() >= 1);
        Assert.Equal(0, board.GetUndoStackCount());
    }

    [Fact]
    public void HintJumpsAFreePairOrNudgesShuffle()
    {
        Play();
        Kinds(Tile(2, 3), Tile(12, 1));
        Host.Click(Find("GameView/LeftButtons/HintBtn").gameObject);
        Host.Run(0.06f);
        // A hinted tile is raised above its rest height, oriPos.y + row × cardOffsetY + layer ×
        // layerOffsetY; 0.06 s in, only the single free pair 2_3 and 12_1 is above it.
        Assert.Equal(new[] { "12_1_0", "2_3_0" }, Tiles().Where(c => c.transform.localPosition.y > Common.oriPos.y + c.row * Common.cardOffsetY + Common.layerOffsetY * c.layer).Select(c => c.name).OrderBy(n => n));
        // Lets the hint finish before the next check.
        Host.Run(0.6f);

        Kinds();
        Host.Click(Find("GameView/LeftButtons/HintBtn").gameObject);
        Host.Run(0.06f);
        // With every kind distinct no pair is free, and the hint lifts the shuffle button instead.
        Assert.True(Find("GameView/LeftButtons/ShuffleBtn").localPosition.y > 0);
    }

    [Fact]
    public void UndoBringsTheLastPairBack()
    {
        Play();
        Card[] last = MatchTwoPairs();
        // The Available text is read before undo, so it can be shown to change and to match the
        // restored board.
        string before = Text("Step");
        Click("GameView/RightButtons/NoundoBtn");
        Assert.Equal(12, Tiles().Count);
        Assert.NotEqual(before, "Available: " + board.CalculateStep());
        Assert.Equal("Available: " + board.CalculateStep(), Text("Step"));
        Assert.True(last[0].Active && last[1].Active);
        Assert.False(Tile(2, 1, 1).Active);
        // Two matches scored 200; undo takes back the last 100.
        Assert.Equal("Score: 100", Text("Score"));
    }

    [Fact]
    public void ReplayFromTheGameAndThePauseMenuDealsAgain()
    {
        Play();
        MatchTwoPairs();
        // Lets the clock pass a second, so the later check that time returns to 0:00 has something
        // to reset.
        Host.Run(1.1f);
        Click("GameView/LeftButtons/ReplayBtn");
        Assert.Equal(14, Tiles().Count);
        Assert.Equal(0, board.GetUndoStackCount());
        Assert.Equal("Score: 0", Text("Score"));
        Assert.Equal("Time: 0:00", Text("Time"));
        Assert.Equal("Available: " + board.CalculateStep(), Text("Step"));

        MatchTwoPairs();
        Click("GameView/RightButtons/PauseBtn");
        Click("PauseView/BG/ReplayBtn");
        Assert.IsType<GameView>(Top);
        Assert.Equal(14, Tiles().Count);
        Assert.Equal("Available: " + board.CalculateStep(), Text("Step"));
        // The pause-menu replay must reset DataManager's score and clock too, not just the labels.
        Assert.Equal(0, DataManager.Instance.Score);
        Assert.Equal(0, DataManager.Instance.Time.GetTime());
    }

    [Fact]
    public void ClearingTheBoardWinsAndOpensTheNextLevel()
    {
        Play();
        // Kinds that clear in any order: a random deal may end on a pair lying one on the other.
        Kinds(Tile(2, 1, 1), Tile(12, 3, 1), Tile(2, 1), Tile(12, 3), Tile(2, 3), Tile(12, 1), Tile(4, 1), Tile(10, 1), Tile(4, 3), Tile(10, 3), Tile(6, 1), Tile(8, 1), Tile(6, 3), Tile(8, 3));
        for (int i = 0; i < 7; i++)
        {
            MatchAPair();
        }
        Host.Run(0.3f);
        Assert.IsType<WinView>(Top);
        // Spring's save line now records level 0 with three stars.
        Assert.Equal("40;3", File.ReadAllLines(Path.Combine(save, "Save"))[0]);
        Click("WinView/BG/NextBtn");
        Assert.IsType<GameView>(Top);
        Assert.Equal(1, DataManager.Instance.level);
        Assert.Equal(12, Tiles().Count);

        // Waits 2 s, longer than the 1.2 s the level list needs to drop a lock in the next test.
        Click("GameView/LeftButtons/BackBtn", 2);
        Assert.False(Find("LevelView/Levels/LevelGroup/Level_1/Lock").gameObject.activeSelf);
        // Stars light from Star_0, so Star_2 marks a three-star clear.
        Assert.True(Find("LevelView/Levels/LevelGroup/Level_0/Star_2").gameObject.activeSelf);
    }

    [Fact]
    public void OnlyAClearedBoardWinsAndBackReturnsToTheLevelList()
    {
        Play();
        Card[] stuck = { Tile(12, 3), Tile(12, 3, 1) };
        Kinds(Tile(2, 3), Tile(12, 1), stuck[0], stuck[1]);
        // Everything else is hidden, leaving one free pair and the stacked pair; clearing the free
        // pair must not win while the stacked pair remains.
        foreach (Card c in Tiles().Except(stuck.Concat(new[] { Tile(2, 3), Tile(12, 1) })))
        {
            c.HideOrShow(false);
        }
        Tap(Tile(2, 3));
        Tap(Tile(12, 1));
        Host.Run(0.3f);
        Assert.IsType<GameView>(Top);

        // With the stacked pair hidden, undoing and matching again empties the board, so the same
        // taps now win.
        stuck[0].HideOrShow(false);
        stuck[1].HideOrShow(false);
        Click("GameView/RightButtons/NoundoBtn");
        Tap(Tile(2, 3));
        Tap(Tile(12, 1));
        Host.Run(0.3f);
        Assert.IsType<WinView>(Top);
        Click("WinView/BG/BackBtn");
        Assert.IsType<LevelView>(Top);
        // Right after Back the next level still shows its lock, and it goes only after 1.2 s more
        // of play.
        Assert.True(Find("LevelView/Levels/LevelGroup/Level_1/Lock").gameObject.activeSelf);
        Host.Run(1.2f);
        Assert.False(Find("LevelView/Levels/LevelGroup/Level_1/Lock").gameObject.activeSelf);
    }

    [Fact]
    public void WinningASeasonsLastLevelGoesBackToTheLevelList()
    {
        // Unlocks Level_39, the last of Spring's 40 levels.
        Play(39);
        Card[] pair = Tiles(true).Take(2).ToArray();
        Kinds(pair);
        foreach (Card c in Tiles().Except(pair))
        {
            c.HideOrShow(false);
        }
        // Error output is captured during the win and Back, then restored before the asserts,
        // which require that nothing was written.
        TextWriter stderr = System.Console.Error;
        StringWriter errors = new StringWriter();
        System.Console.SetError(errors);
        Tap(pair[0]);
        Tap(pair[1]);
        Host.Run(0.3f);
        Click("WinView/BG/BackBtn");
        System.Console.SetError(stderr);
        Assert.IsType<LevelView>(Top);
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void LeavingALevelAndComingBackResumesIt()
    {
        Play();
        MatchTwoPairs();
        // Kinds 36 and 39 are stored as 34 and 35, as the last test shows, and the resumed board
        // must keep those Ids.
        Tile(4, 1).SetCardType(36);
        Tile(6, 3).SetCardType(39);
        // Saves the board now so the time read next matches what was stored.
        board.SaveCurrentData();
        float time = DataManager.Instance.Time.GetTime();
        string[] left = Tiles().Select(c => c.name + c.Id).OrderBy(n => n).ToArray();
        Click("GameView/LeftButtons/BackBtn");
        Click("LevelView/Levels/LevelGroup/Level_0");
        Assert.Equal(left, Tiles().Select(c => c.name + c.Id).OrderBy(n => n));
        Assert.Equal(new[] { 34, 35 }, new[] { Tile(4, 1).Id, Tile(6, 3).Id });
        Assert.Equal("Score: 200", Text("Score"));
        // Compared to three decimal places.
        Assert.Equal(time, DataManager.Instance.Time.GetTime(), 3);

        // Undo still works after resuming, so the undo history was kept with the board.
        Click("GameView/RightButtons/NoundoBtn");
        Assert.True(Tile(2, 3).Active && Tile(12, 3, 1).Active);
        Assert.False(Tile(2, 1, 1).Active);

        Click("GameView/LeftButtons/ShuffleBtn");
        // Kinds left most tiles as single kinds, yet the shuffle deals every kind in even numbers
        // again.
        Assert.All(Tiles().GroupBy(c => c.Id), g => Assert.True(g.Count() % 2 == 0));
    }

    [Fact]
    public void EveryFifteenSecondsOfPlayCostFifty()
    {
        Play();
        MatchAPair();
        // 14 s after the match the score is still 100; 2 s more passes the 15 s mark and takes off
        // 50.
        Host.Run(14);
        Assert.Equal("Score: 100", Text("Score"));
        Host.Run(2);
        Assert.Equal("Score: 50", Text("Score"));
    }

    [Fact]
    public void ATileIsFreeWithAnOpenSideAndNothingOnIt()
    {
        Play();
        // 4_1 has neighbours on both sides, 12_1 ends its row, and 2_1 is covered by 2_1_1.
        Assert.False(Tile(4, 1).CanClick);
        Assert.True(Tile(12, 1).CanClick);
        Assert.False(Tile(2, 1).CanClick);
        Tile(2, 1, 1).HideOrShow(false);
        // After a tile is hidden, CheckCoverCardCanSelect is called so the tiles it covered or
        // blocked are checked again.
        Tile(2, 1, 1).CheckCoverCardCanSelect();
        Assert.True(Tile(2, 1).CanClick);
        Tile(2, 1).HideOrShow(false);
        Tile(2, 1).CheckCoverCardCanSelect();
        Assert.True(Tile(4, 1).CanClick);
        Tile(8, 3).HideOrShow(false);
        Tile(8, 3).CheckCoverCardCanSelect();
        Assert.True(Tile(6, 3).CanClick);
        // 10_3 gets its own CheckCanSelect call, and with 8_3 gone its left side is open.
        Tile(10, 3).CheckCanSelect();
        Assert.True(Tile(10, 3).CanClick);
    }

    [Fact]
    public void AvailableCountsFreePairsOfEachKind()
    {
        Play();
        // The chain makes 2_3, 12_1, 2_1_1 and 4_1 one kind. Three of them are free, which counts
        // as one pair.
        Kinds(Tile(2, 3), Tile(12, 1), Tile(12, 1), Tile(2, 1, 1), Tile(2, 1, 1), Tile(4, 1));
        Assert.Equal(1, board.CalculateStep());
        // A fourth free tile of that kind makes two pairs.
        Tile(12, 3, 1).SetCardType(Tile(2, 3).Id);
        Assert.Equal(2, board.CalculateStep());
    }

    [Fact]
    public void KindsThirtyFourToFortyOneFormTwoGroupsOfFour()
    {
        Play();
        Card card = Tile(2, 3);
        Image face = card.transform.Find("Face").GetComponent<Image>();
        card.SetCardType(5);
        Assert.Equal(5, card.Id);
        // Kinds below 34 map one to one, so Id 5 shows sprite tile0_5.
        Assert.Equal("Texture/tile0_5", face.sprite.name);
        for (int id = 34; id < 42; id++)
        {
            card.SetCardType(id);
            Assert.Equal(id < 38 ? 34 : 35, card.Id);
            // Substring(14) skips "Texture/tile0_" and leaves the sprite number. Ids 34–37 become
            // 34 with a sprite in 38–41, and 38–41 become 35 with a sprite in 34–37.
            Assert.InRange(int.Parse(face.sprite.name.Substring(14)), id < 38 ? 38 : 34, id < 38 ? 41 : 37);
        }
    }
}
