/*
 * Walks the menus: the season screen, each season's level list with its locks and stars, the sound
 * toggle, the pause and help screens, and the Back and Escape paths out of each. Screens are
 * checked by the view on top of UIManager's stack and by their children's active state, sprites
 * and canvas-group alpha.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreensTests : Game
{
    bool Active(string path)
    {
        return Find(path).gameObject.activeSelf;
    }

    string Sprite(string path)
    {
        return Find(path).GetComponent<Image>().sprite.name;
    }

    [Fact]
    public void StartShowsTheSeasonScreenAndMakesTheSave()
    {
        Start();
        Assert.IsType<StyleView>(Top);
        Assert.Equal("40;", File.ReadAllLines(Path.Combine(save, "Save"))[0]);
    }

    [Fact]
    public void ASeasonOpensItsLevelListWithItsStars()
    {
        // Summer has two cleared levels, with three stars and one star, and Spring has none.
        File.WriteAllText(Path.Combine(save, "Save"), "40;\n42;3,1\n42;\n42;");
        Start();
        Click("StyleView/BG/Spring");
        Assert.IsType<LevelView>(Top);
        // Spring's "40;" gives 40 levels, Level_0 to Level_39.
        Assert.NotNull(Find("LevelView/Levels/LevelGroup/Level_39"));
        Assert.Null(Find("LevelView/Levels/LevelGroup/Level_40"));
        // With nothing cleared, only level 0 is open.
        Assert.False(Active("LevelView/Levels/LevelGroup/Level_0/Lock"));
        Assert.True(Active("LevelView/Levels/LevelGroup/Level_1/Lock"));
        Assert.True(Click("LevelView/BackBtn"));

        Click("StyleView/BG/Summer");
        Assert.NotNull(Find("LevelView/Levels/LevelGroup/Level_41"));
        // Three stars light Star_2; one star lights Star_0 but not Star_1.
        Assert.True(Active("LevelView/Levels/LevelGroup/Level_0/Star_2"));
        Assert.True(Active("LevelView/Levels/LevelGroup/Level_1/Star_0"));
        Assert.False(Active("LevelView/Levels/LevelGroup/Level_1/Star_1"));
        // Two cleared levels unlock levels 0 to 2, and level 3 stays locked.
        Assert.False(Active("LevelView/Levels/LevelGroup/Level_2/Lock"));
        Assert.True(Active("LevelView/Levels/LevelGroup/Level_3/Lock"));
    }

    [Fact]
    public void SoundButtonsFlipTheSoundItsSpriteAndTheSetting()
    {
        Start();
        Click("StyleView/BG/Winter");
        Click("LevelView/MusicBtn");
        Assert.False(MusicManager.Instance.soundOpen);
        Assert.Equal("Texture/btn_soundoff", Sprite("LevelView/MusicBtn"));
        // The Music setting stores 1 while sound is off and 0 while it is on.
        Assert.Equal(1, PlayerPrefs.GetInt("Music"));

        Click("LevelView/Levels/LevelGroup/Level_0");
        Click("GameView/RightButtons/PauseBtn");
        // The pause screen's button already shows the sound as off, and toggling it also updates
        // the level list's button.
        Assert.Equal("Texture/soundoff_3", Sprite("PauseView/BG/MusicBtn"));
        Click("PauseView/BG/MusicBtn");
        Assert.True(MusicManager.Instance.soundOpen);
        Assert.Equal("Texture/sound_3", Sprite("PauseView/BG/MusicBtn"));
        Assert.Equal("Texture/btn_soundon", Sprite("LevelView/MusicBtn"));
        Assert.Equal(0, PlayerPrefs.GetInt("Music"));
    }

    [Fact]
    public void PauseMenuResumesLeavesAndHelps()
    {
        Start();
        OpenLevel("Autumn", 0);
        Click("GameView/RightButtons/PauseBtn");
        Assert.IsType<PauseView>(Top);
        // Level 0 is shown as number 1 after the season name.
        Assert.Equal("Autumn1", Find("PauseView/BG/Mid/LevelDesc").GetComponent<Text>().text);
        // While paused, the hint button under the menu takes no tap.
        Assert.False(Click("GameView/LeftButtons/HintBtn"));
        Click("PauseView/BG/StartBtn");
        Assert.IsType<GameView>(Top);

        Click("GameView/RightButtons/PauseBtn");
        Click("PauseView/BG/HelpBtn");
        Assert.IsType<TipsView>(Top);
        Click("TipsView/BackBtn");
        Assert.IsType<GameView>(Top);

        Click("GameView/RightButtons/PauseBtn");
        Click("PauseView/BG/MenuBtn");
        Assert.IsType<LevelView>(Top);
        // Leaving through the menu hides the game screen by setting its alpha to 0.
        Assert.Equal(0, Find("GameView").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void HelpOpensFromTheGameAndGoesBack()
    {
        Start();
        OpenLevel("Spring", 0);
        Click("GameView/RightButtons/HelpBtn");
        Assert.IsType<TipsView>(Top);
        Assert.Equal(1, Find("TipsView").GetComponent<CanvasGroup>().alpha);
        Click("TipsView/BackBtn");
        Assert.IsType<GameView>(Top);
        Assert.Equal(0, Find("TipsView").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void BackAndEscapeCloseEachScreen()
    {
        Start();
        OpenLevel("Summer", 0);
        Click("GameView/LeftButtons/BackBtn");
        Assert.IsType<LevelView>(Top);
        Click("LevelView/BackBtn");
        Assert.IsType<StyleView>(Top);

        OpenLevel("Summer", 0);
        Click("GameView/RightButtons/HelpBtn");
        // Escape closes whatever is on top, one screen at a time.
        Escape();
        Assert.IsType<GameView>(Top);
        Click("GameView/RightButtons/PauseBtn");
        Escape();
        Assert.IsType<GameView>(Top);
        Escape();
        Assert.IsType<LevelView>(Top);
        Escape();
        Assert.IsType<StyleView>(Top);
        // Escape on the season screen, the last one, asks to quit.
        Assert.False(Host.QuitRequested);
        Escape();
        Assert.True(Host.QuitRequested);
    }
}
