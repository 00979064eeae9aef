/*
 * Routes string-keyed messages to registered handlers, each message carrying an optional
 * KeyValuesUpdate made of a key and an untyped payload.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageManager
{
    public static MessageManager Instance => Singleton<MessageManager>.Instance;

    public Dictionary<string, DelMessageDelivery> _dicMessages = new Dictionary<string, DelMessageDelivery>();

    public void AddMsgListener(string messageType, DelMessageDelivery handler)
    {
        if (_dicMessages.ContainsKey(messageType) == false)
        {
            _dicMessages.Add(messageType, null);
        }
        // Handlers combine into one multicast delegate per type and run in the order added.
        _dicMessages[messageType] += handler;
    }

    public void RemoveMsgListener(string messageType, DelMessageDelivery handler)
    {
        if (_dicMessages.ContainsKey(messageType))
        {
            // Removing the last handler leaves a null entry, which SendMessage skips.
            _dicMessages[messageType] -= handler;
        }
    }

    public void ClearAllMsgListener()
    {
        if (_dicMessages != null)
        {
            _dicMessages.Clear();
        }
    }
    
    public void SendMessage(string messageType, KeyValuesUpdate kv)
    {
        if (_dicMessages.TryGetValue(messageType, out DelMessageDelivery del))
        {
            if (del != null)
            {
                del(kv);
            }
        }
    }

    public delegate void DelMessageDelivery(KeyValuesUpdate kv);
}

public class KeyValuesUpdate
{
    private string _Key;

    public string Key => _Key;

    /// <summary>
    /// The receiver must cast this payload; Eliminate sends a Card array of the two matched cards.
    /// </summary>
    private object _Values;

    public object Values => _Values;

    public KeyValuesUpdate(string key, object valueObj)
    {
        _Key = key;
        _Values = valueObj;
    }
}
