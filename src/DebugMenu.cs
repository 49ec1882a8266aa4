using System.Collections.Generic;

/// <summary>
/// A debug menu singleton: a stack of submenus whose bottom is the root menu that Init fills.
/// It draws nothing here; a host or test runs an item of the shown submenu with Invoke.
/// </summary>
public class DebugMenu<T> : SingletonGameObject<T>, IDebugMenu where T : DebugMenu<T>, new()
{
    protected DebugSubMenu _rootMenu;
    private readonly Stack<DebugSubMenu> _menus = new Stack<DebugSubMenu>();

    protected override void Init()
    {
        base.Init();
        _rootMenu = new DebugSubMenu();
        _menus.Clear();
        _menus.Push(_rootMenu);
        IsEnabled = true;
    }

    public bool IsEnabled { get; private set; }

    public void Disable()
    {
        IsEnabled = false;
    }

    /// <summary>
    /// Back to the previous submenu; popping the root closes the menu.
    /// </summary>
    public void PopMenu()
    {
        if (_menus.Count > 1)
        {
            _menus.Pop();
        }
        else
        {
            Disable();
        }
    }

    public void PushMenu(DebugSubMenu menu)
    {
        _menus.Push(menu);
        IsEnabled = true;
    }

    /// <summary>
    /// Runs the named item of the shown submenu; false when the menu is closed or has no such item.
    /// </summary>
    public bool Invoke(string name)
    {
        return IsEnabled && _menus.Peek().Invoke(name);
    }
}
