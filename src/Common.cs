/*
 * Shared constants. Card spacing, layer offsets and grid size drive how CardSystem places cards,
 * alongside the score per card, the number of card types, timing values, and string keys and
 * texture paths used by other code.
 */
using UnityEngine;

public class Common
{
    //时间 设置延迟执行时间
    public const float viewDelay = 0.3f;
    //分数 每张牌对应的基础得分
    public const int cardScore = 50;
    //牌数
    public const int cardTypeNum = 42;
    //预置体大小
    public const float levelPrefabWidth = 450;
    //牌间隔 X Y
    public const float cardOffsetX = 41;
    /// <summary>
    /// Negative, so rows run downward from oriPos, each row 48 units below the last while columns
    /// step 41 to the right.
    /// </summary>
    public const float cardOffsetY = -48;
    //层间隔 X Y
    public const float layerOffsetX = -10;
    /// <summary>
    /// Each layer up moves 10 left and 10 up from the one beneath.
    /// </summary>
    public const float layerOffsetY = 10;
    //牌列表每行最大值
    public const int layoutRow = 16;
    //牌列表每列最大值
    public const int layoutCol = 36;
    //消除动画持续时间
    public const float eliminateTime = 0.2f;

    public const string Music = "Music";
    public const string MusicIconOn = "Texture/btn_soundon";
    public const string MusicIconOff = "Texture/btn_soundoff";
    public const string StyleBG = "StyleBG";
    public const string Help = "Help";
    public const string Hint = "Hint";
    public const string Menu = "Menu";
    public const string Noundo = "Noundo";
    public const string Undo = "Undo";
    public const string Pause = "Pause";
    public const string Replay = "Replay";
    public const string Shuffle = "Shuffle";
    public const string Sound = "Sound";
    public const string SoundOff = "SoundOff";
    public const string BtnSound = "BtnSound";
    public const string BtnSoundOff = "BtnSoundOff";
    public const string GameBack = "GameBack";
    public const string Start = "Start";
    public const string Match = "Match";
    public const string TileBG = "TileBG";
    public const string LeftBG = "LeftBG";
    public const string RightBG = "RightBG";
    public const string TextBG = "TextBG";

    /// <summary>
    /// Local position of column 0, row 0 on layer 0 inside the card pile.
    /// </summary>
    public static readonly Vector2 oriPos = new Vector2(-640, 350);
}
