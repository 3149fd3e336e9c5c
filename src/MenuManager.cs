using UnityEngine;

/// <summary>
/// Switches between the menu screens and keeps the history Back returns along.
/// </summary>
public class MenuManager : MonoBehaviour
{
	public static MenuManager instance;

	/// <summary>
	/// Hides the current screen and shows the named one with param. clearHistory starts a new
	/// history from it; otherwise Back returns to the screen left.
	/// </summary>
	public void SetScreen(string name, string param = null, bool clearHistory = false)
	{
	}

	/// <summary>
	/// Returns to the previous screen, showing it with param.
	/// </summary>
	public void Back(string param = null, bool clearHistory = false)
	{
	}

	/// <summary>
	/// The screen whose GameObject has this name, shown or not.
	/// </summary>
	public MenuScreen GetScreen(string name)
	{
		return null;
	}

	/// <summary>
	/// Starts the menus once the splash has loaded both scenes.
	/// </summary>
	public void ManualStart()
	{
	}
}
