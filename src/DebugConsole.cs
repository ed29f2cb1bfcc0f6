using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The log of the in-game console: LogConsole adds a line and writes it to the game's log too;
/// Clear empties it.
/// </summary>
public static class DebugConsole
{
    private const int MAX_LINES = 200;

    private static List<string> _lines = new List<string>();

    public static void LogConsole(object message)
    {
        string line = message == null ? "null" : message.ToString();
        _lines.Add(line);
        if (_lines.Count > MAX_LINES)
        {
            _lines.RemoveAt(0);
        }
        Debug.Log(line);
    }

    public static void Clear()
    {
        _lines.Clear();
    }
}
