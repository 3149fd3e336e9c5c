using UnityEngine;

/// <summary>
/// Base of the menu screens. A screen's GameObject carries the screen's class name; the MenuManager
/// shows one screen at a time and the screen's buttons report their clicks to OnClick.
/// </summary>
public class MenuScreen : MonoBehaviour
{
	protected MenuManager m_menuManager;
	protected UIPanel m_panel;

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Shows the screen; param is what the caller of MenuManager.SetScreen or Back passed.
	/// </summary>
	public virtual void Show(string param = null)
	{
	}

	public virtual void Hide()
	{
	}

	/// <summary>
	/// A button of the screen was clicked.
	/// </summary>
	public virtual void OnClick(GameObject button)
	{
	}

	/// <summary>
	/// Makes every button under the screen, those added since included, report its clicks to
	/// OnClick.
	/// </summary>
	public void AttachButtons()
	{
	}
}
