/*
 * Two Dictionary helpers that return the dictionary for chaining: TryAdd keeps an existing value,
 * and AddOrReplace overwrites it through the indexer.
 */
using System.Collections.Generic;

public static class DictionaryExtension
{
    /// <summary>
    /// 若无则添加
    /// </summary>
    public static Dictionary<TKey, TValue> TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> Dic, TKey key, TValue value)
    {
        if (!Dic.ContainsKey(key))
        {
            Dic.Add(key, value);
        }

        return Dic;
    }

    /// <summary>
    /// 替代或添加
    /// </summary>
    public static Dictionary<TKey, TValue> AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> Dic, TKey key, TValue value)
    {
        Dic[key] = value;
        return Dic;
    }
}
