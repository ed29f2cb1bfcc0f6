/*
 * Carries named messages between players over a single Photon event code. SendOther appends the
 * name to the arguments. _OnEventCall, subscribed in Awake, strips the name again and passes the
 * rest to the handlers registered with Listen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameNetworkManager
{
    public void SendOther(string name, bool isReliable, params object[] parameters)
    {
        if (isSelectNetwork)
        {
            RaiseEventOptions eventOptions = new RaiseEventOptions();
            eventOptions.Receivers = ReceiverGroup.Others;
            eventOptions.CachingOption = EventCaching.DoNotCache;

            // For example, SendOther("hit", true, 5) sends [5, "hit"], and the receiver calls the
            // "hit" handlers with [5]. Events are not cached, so players who join later miss them.
            PhotonNetwork.RaiseEvent(0, parameters.Concat(new object[] { name }).ToArray(), isReliable, eventOptions);
        }
    }

    public void Listen(string id, Action<object[]> messHandler)
    {
        if (_dictMess.ContainsKey(id))
        {
            // Handlers combine, so a handler added twice runs twice.
            _dictMess[id] += messHandler;
        }
        else
        {
            _dictMess.Add(id, messHandler);
        }
    }

    public bool IsListen(string id, Action<object[]> messHandler)
    {
        Action<object[]> action;

        if (_dictMess.TryGetValue(id, out action))
        {
            // Matching uses delegate equality: the same method on the same target counts as a
            // match.
            return action.GetInvocationList().Any(x => x == (Delegate)messHandler);
        }

        return false;
    }

    public void Remove(string id, Action<object[]> messHandler)
    {
        Action<object[]> action;

        if (_dictMess.TryGetValue(id, out action))
        {
            // Removes one occurrence, and drops the key once no handler remains.
            action -= messHandler;

            if (action == null)
            {
                _dictMess.Remove(id);
            }
            else
            {
                _dictMess[id] = action;
            }
        }
    }

    public void _OnEventCall(byte eventCode, object content, int senderId)
    {
        switch (eventCode)
        {
            case 0:

                object[] array = content as object[];

                if (array != null && array.Length > 0)
                {
                    _RecieveMessage(array[array.Length - 1] as string, array.Take(array.Length - 1).ToArray());
                }

                break;
        }
    }

    void _RecieveMessage(string name, params object[] parameters)
    {
        Action<object[]> action;

        if (_dictMess.TryGetValue(name, out action))
        {
            // Names with no handler are ignored.
            action.Invoke(parameters);
        }
    }
}
