/*
 * Loads the sprites, card prefab and text colour for one visual style and serves them by fixed
 * string keys. Each asset path is built from the style's integer value. StyleSelect must run
 * before the getters or the card prefab are used; until then sprite lookups return null and the
 * colour is the default. Calling it again with another style stores the new assets under the same
 * keys, so lookups read the most recent selection.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager
{
    public static ResourceManager Instance => Singleton<ResourceManager>.Instance;

    /// <summary>
    /// Null until StyleSelect has run.
    /// </summary>
    public GameObject cardPrefab { get; private set; }

    private Dictionary<string, Sprite> styleSpriteDic = new Dictionary<string, Sprite>();

    private Color textColor;

    public void StyleSelect(StyleType style)
    {
        string path = null;

        // For a style whose integer value is 2 this gives "Texture/bg2"; from help onward the
        // paths add an underscore, as in "Texture/help_2".
        path = string.Format("Texture/bg{0}", (int)style);
        styleSpriteDic.AddOrReplace("StyleBG", Resources.Load<Sprite>(path));

        path = string.Format("Texture/tilebg{0}", (int)style);
        styleSpriteDic.AddOrReplace("TileBG", Resources.Load<Sprite>(path));

        path = string.Format("Texture/help_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Help", Resources.Load<Sprite>(path));

        path = string.Format("Texture/hint_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Hint", Resources.Load<Sprite>(path));

        path = string.Format("Texture/match_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Match", Resources.Load<Sprite>(path));

        path = string.Format("Texture/menu_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Menu", Resources.Load<Sprite>(path));

        path = string.Format("Texture/noundo_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Noundo", Resources.Load<Sprite>(path));

        path = string.Format("Texture/undo_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Undo", Resources.Load<Sprite>(path));

        path = string.Format("Texture/pause_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Pause", Resources.Load<Sprite>(path));

        path = string.Format("Texture/replay_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Replay", Resources.Load<Sprite>(path));

        path = string.Format("Texture/shuffle_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Shuffle", Resources.Load<Sprite>(path));

        path = string.Format("Texture/sound_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Sound", Resources.Load<Sprite>(path));

        path = string.Format("Texture/soundoff_{0}", (int)style);
        styleSpriteDic.AddOrReplace("SoundOff", Resources.Load<Sprite>(path));

        path = string.Format("Texture/start_{0}", (int)style);
        styleSpriteDic.AddOrReplace("Start", Resources.Load<Sprite>(path));

        path = string.Format("Texture/textarea_{0}", (int)style);
        styleSpriteDic.AddOrReplace("TextBG", Resources.Load<Sprite>(path));

        path = string.Format("Texture/right_{0}", (int)style);
        styleSpriteDic.AddOrReplace("RightBG", Resources.Load<Sprite>(path));

        path = string.Format("Texture/left_{0}", (int)style);
        styleSpriteDic.AddOrReplace("LeftBG", Resources.Load<Sprite>(path));

        path = string.Format("Texture/gameback_{0}", (int)style);
        styleSpriteDic.AddOrReplace("GameBack", Resources.Load<Sprite>(path));

        // The card prefab follows the same numbering, for example "Prefab/Card_2" for value 2.
        cardPrefab = Resources.Load<GameObject>(string.Format("Prefab/Card_{0}", (int)style));

        // A style not listed here keeps the colour set by an earlier call, or the default colour
        // on the first call.
        switch (style)
        {
            case StyleType.Spring:
                textColor = new Color(1f, 1f, 0.94f, 1f);
                break;
            case StyleType.Summer:
                textColor = new Color(0.06f, 0.3f, 0.41f, 1f);
                break;
            case StyleType.Autumn:
                textColor = new Color(1f, 0.98f, 0.88f, 1f);
                break;
            case StyleType.Winter:
                textColor = new Color(0.25f, 0.44f, 0.47f, 1f);
                break;
        }
    }

    /// <summary>
    /// Returns null when the key was never stored, including before any style is selected; keys are
    /// case-sensitive, such as "SoundOff" or "TextBG".
    /// </summary>
    public Sprite GetStyleResource(string key)
    {
        Sprite sprite;
        styleSpriteDic.TryGetValue(key, out sprite);
        return sprite;
    }

    /// <summary>
    /// Reflects only the most recent StyleSelect call.
    /// </summary>
    public Color GetStyleTextColor()
    {
        return textColor;
    }
}
