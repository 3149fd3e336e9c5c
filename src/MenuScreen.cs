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
		m_menuManager = MenuManager.instance != null ? MenuManager.instance : FindObjectOfType(typeof(MenuManager)) as MenuManager;
		m_panel = GetComponent<UIPanel>();
		AttachButtons();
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
		gameObject.SetActive(true);
		EventManager.RaiseOnUIMenuShown(this);
	}

	public virtual void Hide()
	{
		EventManager.RaiseOnUIMenuHidden(this);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A button of the screen was clicked.
	/// </summary>
	public virtual void OnClick(GameObject button)
	{
		EventManager.RaiseOnUIMenuButton(this, button.name);
	}

	/// <summary>
	/// Makes every button (an object with a collider) under the screen, those added since included,
	/// report its clicks to OnClick, and its presses and releases to OnPress and OnRelease.
	/// </summary>
	public void AttachButtons()
	{
		foreach (Collider button in GetComponentsInChildren<Collider>(true))
		{
			Attach(button.gameObject, UIButtonMessage.Trigger.OnClick, "OnClick");
			Attach(button.gameObject, UIButtonMessage.Trigger.OnPress, "OnPress");
			Attach(button.gameObject, UIButtonMessage.Trigger.OnRelease, "OnRelease");
		}
	}

	private void Attach(GameObject button, UIButtonMessage.Trigger trigger, string functionName)
	{
		UIButtonMessage message = null;
		foreach (UIButtonMessage existing in button.GetComponents<UIButtonMessage>())
		{
			if (existing.trigger == trigger)
			{
				message = existing;
			}
		}
		if (message == null)
		{
			message = button.AddComponent<UIButtonMessage>();
			message.trigger = trigger;
		}
		message.target = gameObject;
		message.functionName = functionName;
	}
}
