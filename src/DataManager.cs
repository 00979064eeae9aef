/*
 * Holds the player's progress and the state of the level being played, across four styles.
 * Progress lives in levelData as one string per style of the form levelCount;star,star,..., loaded
 * from or written to the Save file under persistentDataPath. StyleSelect parses one of these
 * strings into levelNum, completed and starDic. The board in progress goes to a separate file
 * named after the style, written by SaveCurrentData and read back by LoadCurrentData only when its
 * first line matches the current level. The ad-removal flag is read once from the Android activity
 * at construction.
 */
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using UnityEngine;

public class DataManager
{
    public static DataManager Instance => Singleton<DataManager>.Instance;

    //完成进度
    public int completed { get; private set; }

    //所有关卡数量
    public int levelNum { get; private set; }

    /// <summary>
    /// Stars per cleared level index, filled from the save string by StyleSelect and updated by
    /// RefreshSaveInfo.
    /// </summary>
    public Dictionary<int, int> starDic { get; private set; }

    //当前地区
    public StyleType style { get; private set; }

    //当前关卡
    public int level { get; private set; }

    //当前布局文件路径
    public string layoutPath { get; private set; }

    //当前关卡用时
    public Timing Time { get; set; }

    //当前关卡总得分
    public int TotalScore { get; set; }

    //当前得分
    public int Score { get; set; }

    //当前已走步数
    public int Step { get; set; }
    //是否去广告

    public bool adblk {get;private set;}

    /// <summary>
    /// One progress string per style index; SaveInfo writes them as lines of the Save file.
    /// </summary>
    string[] levelData;

    public DataManager()
    {
        Time = new Timing(1f);
        starDic = new Dictionary<int, int>();
        //加载本地记录信息
        levelData = new string[4];
        LoadSaveInfo();
    }

    /// <summary>
    /// 计算当前关卡的星数
    /// </summary>
    public int CalculateStar()
    {
        // Share of the maximum score: 4000 of 4400 is about 0.91 and earns 3 stars, while 3300 of
        // 4400 is 0.75 and earns 1. A TotalScore of zero gives infinity for a positive Score (3
        // stars) and NaN for zero (0 stars).
        float completeness = (float)Score / TotalScore;
        if (completeness > 0.9f)
        {
            return 3;
        }
        else if (completeness > 0.8f)
        {
            return 2;
        }
        else if (completeness > 0.7f)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// 刷新保存信息
    /// </summary>
    public void RefreshSaveInfo()
    {
        int selectedStyle = (int)style;
        int star = CalculateStar();

        // Clearing the newest level appends its star: '40;' becomes '40;3' for level 0, and later
        // levels add ',star'.
        if (level == completed)
        {
            if (level == 0)
            {
                levelData[selectedStyle] += star;
            }
            else
            {
                levelData[selectedStyle] += "," + star;
            }
            completed++;
        }
        else
        {
            string[] levelInfo = levelData[selectedStyle].Split(';');
            // Replaying a cleared level edits its digit in place. With single-digit stars
            // separated by commas, level n's digit sits at index 2n, so level 2 is index 4 of
            // '3,2,1'.
            char[] stars = levelInfo[1].ToCharArray();

            // A lower star count than the one recorded keeps the old record and only drops the
            // in-progress board.
            if (stars[level * 2] - '0' > star)
            {
                ClearCurrentData();
                return;
            }
            stars[level * 2] = (char)(star + '0');
            levelData[selectedStyle] = levelInfo[0] + ";" + new string(stars);
        }
        SaveInfo();
        ClearCurrentData();
        //保存对应关卡的星数
        starDic.AddOrReplace(level, star);
    }

    /// <summary>
    /// 保存信息到文件
    /// </summary>
    public void SaveInfo()
    {
        // FileMode.Create overwrites any earlier save.
        FileStream file = new FileStream(Application.persistentDataPath + "/Save", FileMode.Create);
        StreamWriter sw = new StreamWriter(file);
        sw.Write(string.Join("\n", levelData));
        sw.Flush();
        sw.Close();
        file.Close();
    }

    //选择地区后的初始化
    public void StyleSelect(StyleType style)
    {
        this.style = style;
        int selectedStyle = (int)style;
        // Throws when this style's line was never loaded.
        if (string.IsNullOrEmpty(levelData[selectedStyle]))
        {
            throw new Exception("Save Data Error");
        }
        string[] levelInfo = levelData[selectedStyle].Split(';');
        levelNum = int.Parse(levelInfo[0]);
        starDic.Clear();
        // '40;' splits into '40' and an empty string, which gives zero completed levels.
        if (!string.IsNullOrEmpty(levelInfo[1]))
        {
            string[] stars = levelInfo[1].Split(',');
            completed = stars.Length;
            for (int i = 0; i < completed; i++)
            {
                starDic.AddOrReplace(i, int.Parse(stars[i]));
            }
        }
        else
        {
            completed = 0;
        }
    }

    //通过文件读取本地进度保存信息
    private void LoadSaveInfo()
    {
        string path = Application.persistentDataPath + "/Save";
        if (!File.Exists(path))
        {
            // On first run, default level counts are set per style, older saves are merged in, and
            // the result is written out.
            levelData[0] = "40;";
            levelData[1] = "42;";
            levelData[2] = "42;";
            levelData[3] = "42;";
            ResolveOldData();
            SaveInfo();
        }
        else
        {
            FileStream file = new FileStream(path, FileMode.Open);
            StreamReader sr = new StreamReader(file);
            string str = null;
            int i = 0;
            // Lines are stored in file order, one per style index.
            while ((str = sr.ReadLine()) != null)
            {
                levelData[i++] = str;
            }
            sr.Close();
        }

        LoadAdblk();
    }

    private void LoadAdblk()
    {
        try
        {
            AndroidJavaClass jcls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jobj = jcls.GetStatic<AndroidJavaObject>("currentActivity");
            // Any nonzero value from the activity's GetAdblk turns ads off; any exception leaves
            // them on.
            int value = jobj.Call<int>("GetAdblk");
            if (value == 0)
            {
                adblk = false;
            }
            else
            {
                adblk = true;
            }
        }
        catch
        {
            adblk = false;
        }
    }

    public void LoadLayoutData(int level)
    {
        // Levels at or past levelNum are ignored, leaving level and layoutPath unchanged.
        if (level >= levelNum)
        {
            return;
        }

        this.level = level;

        // Summer level 5 yields streamingAssetsPath/Layout/AlsaroSummer_layout_5, the path
        // CardSystem loads.
        StringBuilder targetLayout = new StringBuilder(Application.streamingAssetsPath + "/Layout/Alsaro");
        switch (style)
        {
            case StyleType.Spring:
                targetLayout.Append("Spring_layout_");
                break;
            case StyleType.Summer:
                targetLayout.Append("Summer_layout_");
                break;
            case StyleType.Autumn:
                targetLayout.Append("Autumn_layout_");
                break;
            case StyleType.Winter:
                targetLayout.Append("Winter_layout_");
                break;
            default:
                break;
        }
        targetLayout.Append(level);
        layoutPath = targetLayout.ToString();
    }

    private void ResolveOldData()
    {
        SeasonResolve(StyleType.Spring);
        SeasonResolve(StyleType.Summer);
        SeasonResolve(StyleType.Autumn);
        SeasonResolve(StyleType.Winter);
    }

    private void SeasonResolve(StyleType style)
    {
        try 
        {
            AndroidJavaClass jcls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jobj = jcls.GetStatic<AndroidJavaObject>("currentActivity");
            byte[] rv = jobj.Call<byte[]>("LoadSaveInfo", (int)style);
            // Only arrays longer than 6000 bytes are read. Bytes 8 to 5999 are scanned, and at
            // every other byte equal to 90 (the first, third and so on) the byte eight positions
            // earlier is recorded.
            if (rv != null && rv.Length > 6000)
            {
                List<int> count = new List<int>();
                int c = 0;
                for (int i = 8; i < 6000; i++)
                {
                    if (rv[i] == 90)
                    {
                        if (c++ % 2 == 0)
                        {
                            count.Add(rv[i - 8]);
                        }
                    }
                }

                int index = -1;
                for (int i = 0; i < count.Count; i++)
                {
                    if (count[i] > 0)
                    {
                        index = i;
                    }
                }
                // The list is cut after its last positive entry: [3,0,2,0] keeps three values and
                // appends '3,0,2' after the 'count;' prefix.
                index++;

                StringBuilder temp = new StringBuilder();
                temp.Append(levelData[(int)style]);
                for (int i = 0; i < index; ++i)
                {
                    temp.Append(count[i]);
                    if (i != index - 1)
                    {
                        temp.Append(",");
                    }
                }

                levelData[(int)style] = temp.ToString();
            }
        }
        catch {}
    }

    public void ClearCurrentData()
    {
        // The in-progress board file is named after the style, so each style keeps one board.
        string path = Application.persistentDataPath + "/" + style.ToString();
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public void SaveCurrentData(StringBuilder sb)
    {
        string path = Application.persistentDataPath + "/" + style.ToString();
        FileStream file = new FileStream(path, FileMode.Create);
        StreamWriter sw = new StreamWriter(file);
        sw.Write(sb.ToString());
        sw.Flush();
        sw.Close();
        file.Close();
    }

    public string LoadCurrentData()
    {
        string path = Application.persistentDataPath + "/" + style.ToString();
        if (!File.Exists(path))
        {
            return null;
        }
        FileStream file = new FileStream(path, FileMode.Open);
        StreamReader sr = new StreamReader(file);
        //读取牌组模式id 第一行
        int id = -1;
        // A board saved for another level is ignored and null is returned, so the caller starts
        // fresh.
        if (int.TryParse(sr.ReadLine(), out id) && id == level)
        {
            // Appending ';;' guarantees three fields even when the line is short or missing.
            // '120;35.5;4' gives 120, 35.5 and 4, and unparsable fields become 0.
            string[] fields = (sr.ReadLine() + ";;").Split(';');
            float.TryParse(fields[0], out float score);
            float.TryParse(fields[1], out float time);
            float.TryParse(fields[2], out float step);
            Score = (int)score;
            Time.SetTime(time);
            Step = (int)step;

            // The remainder, the card line and the undo line, goes to CardSystem.NewOrLoad.
            string s = sr.ReadToEnd();
            sr.Close();
            file.Close();
            return s;
        }
        sr.Close();
        file.Close();
        return null;
    }
}
