/*
 * Holds one shared instance per type T, built by Create and cleared by Destroy; Instance is null
 * outside that span.
 */
using UnityEngine;

public static class Singleton<T> where T : class
{
    private static T _instance;

    public static void Create()
    {
        // Passing true lets Activator use a non-public parameterless constructor.
        _instance = System.Activator.CreateInstance(typeof(T), true) as T;
    }

    public static T Instance
    {
        get
        {
            return _instance;
        }
    }

    public static void Destroy()
    {
        _instance = null;
    }
}
