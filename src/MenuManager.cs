using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches between the menu screens and keeps the history Back returns along. The screens are the
/// MenuScreen children of this object, found by their GameObject's name.
/// </summary>
public class MenuManager : MonoBehaviour
{
	public static MenuManager instance;

	private Dictionary<string, MenuScreen> m_screens = new Dictionary<string, MenuScreen>();
	private Stack<string> m_history = new Stack<string>();
	private MenuScreen m_current;

	private void Awake()
	{
		instance = this;
		GameManager.instance.m_menu = this;
		foreach (MenuScreen screen in GetComponentsInChildren<MenuScreen>(true))
		{
			m_screens[screen.name] = screen;
		}
	}

	/// <summary>
	/// Every screen has woken while the scene loaded; until ManualStart they all stay hidden.
	/// </summary>
	private void Start()
	{
		foreach (MenuScreen screen in m_screens.Values)
		{
			screen.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the current screen and shows the named one with param. clearHistory starts a new
	/// history from it; otherwise Back returns to the screen left.
	/// </summary>
	public void SetScreen(string name, string param = null, bool clearHistory = false)
	{
		MenuScreen next = GetScreen(name);
		if (next == null)
		{
			Debug.Log("MenuManager :: no screen named " + name);
			return;
		}
		if (clearHistory)
		{
			m_history.Clear();
		}
		else if (m_current != null)
		{
			m_history.Push(m_current.name);
		}
		Switch(next, param);
	}

	/// <summary>
	/// Returns to the previous screen, showing it with param.
	/// </summary>
	public void Back(string param = null, bool clearHistory = false)
	{
		if (m_history.Count == 0)
		{
			return;
		}
		MenuScreen next = GetScreen(m_history.Pop());
		if (clearHistory)
		{
			m_history.Clear();
		}
		Switch(next, param);
	}

	/// <summary>
	/// The new screen is current before it shows, so a Show that moves on to another screen leaves
	/// that one current.
	/// </summary>
	private void Switch(MenuScreen next, string param)
	{
		MenuScreen previous = m_current;
		m_current = next;
		if (previous != null && previous != next)
		{
			previous.Hide();
		}
		next.Show(param);
	}

	/// <summary>
	/// The screen whose GameObject has this name, shown or not.
	/// </summary>
	public MenuScreen GetScreen(string name)
	{
		MenuScreen screen;
		return m_screens.TryGetValue(name, out screen) ? screen : null;
	}

	/// <summary>
	/// Starts the menus once the splash has loaded both scenes.
	/// </summary>
	public void ManualStart()
	{
		GameManager.instance.EnterMenuScene();
	}
}
