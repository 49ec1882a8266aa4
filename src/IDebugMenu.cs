/// <summary>
/// Debug menu contract with an enabled flag, a disable call, and push and pop of submenus.
/// </summary>
public interface IDebugMenu
{
	bool IsEnabled { get; }

	void Disable();

	void PopMenu();

	void PushMenu(DebugSubMenu menu);
}
