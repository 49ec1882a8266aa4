using System;
using System.Collections.Generic;

/// <summary>
/// One page of the debug menu: actions in the order they were added, run by their name.
/// </summary>
public class DebugSubMenu
{
    private readonly List<KeyValuePair<string, Action>> _items = new List<KeyValuePair<string, Action>>();

    public void Add(string name, Action action)
    {
        _items.Add(new KeyValuePair<string, Action>(name, action));
    }

    /// <summary>
    /// Runs the first action with this name; false when there is none.
    /// </summary>
    public bool Invoke(string name)
    {
        var index = _items.FindIndex(item => item.Key == name);
        if (index < 0)
        {
            return false;
        }
        _items[index].Value.SafeInvoke();
        return true;
    }
}
