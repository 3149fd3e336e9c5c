/*
 * Base for on-screen animated overlays. Start collects every child UIAnimator into a dictionary
 * keyed by object name and hides each one. OnEnable wires global GUI events to the virtual Show,
 * Hide and Signal hooks. Each event carries a string id, and only an id equal to m_osf_id reaches
 * the hooks. Subclasses such as BasePickupOSF override the empty hooks and read m_osf_components
 * to animate the named parts.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseOSF : MonoBehaviour
{
	/// <summary>
	/// Keyed by GameObject name; Dictionary.Add throws ArgumentException if two child UIAnimators
	/// share a name.
	/// </summary>
	protected Dictionary<string, UIAnimator> m_osf_components;

	protected string m_osf_id = "base_pickup";

	public virtual void Start()
	{
		this.m_osf_components = new Dictionary<string, UIAnimator>();
		UIAnimator[] componentsInChildren = base.GetComponentsInChildren<UIAnimator>();
		foreach (UIAnimator uIAnimator in componentsInChildren)
		{
			this.m_osf_components.Add(uIAnimator.name, uIAnimator);
			this.m_osf_components[uIAnimator.name].Hide();
		}
	}

	public virtual void OnEnable()
	{
		EventManager.OnGUIShowOSF += new EventManager.GUIShowOSFEventHandler(this.HandleGUIShowOSF);
		EventManager.OnGUIHideOSF += new EventManager.GUIHideOSFEventHandler(this.HandleGUIHideOSF);
		EventManager.OnGUISignalOSF += new EventManager.GUISignalOSFEventHandler(this.HandleGUISignalOSF);
		EventManager.OnUIMenuShown += new EventManager.UIMenuShownEventHandler(this.OnUIMenuShown);
	}

	public virtual void OnDisable()
	{
		EventManager.OnGUIShowOSF -= new EventManager.GUIShowOSFEventHandler(this.HandleGUIShowOSF);
		EventManager.OnGUIHideOSF -= new EventManager.GUIHideOSFEventHandler(this.HandleGUIHideOSF);
		EventManager.OnGUISignalOSF -= new EventManager.GUISignalOSFEventHandler(this.HandleGUISignalOSF);
		EventManager.OnUIMenuShown -= new EventManager.UIMenuShownEventHandler(this.OnUIMenuShown);
	}

	public virtual void Show()
	{
	}

	public virtual void Hide()
	{
	}

	public virtual void HideImmidiately()
	{
	}

	public virtual void Signal()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void HandleGUIShowOSF(string osf)
	{
		if (osf == this.m_osf_id)
		{
			this.Show();
		}
	}

	public virtual void HandleGUIHideOSF(string osf)
	{
		if (osf == this.m_osf_id)
		{
			this.Hide();
		}
	}

	public virtual void HandleGUISignalOSF(string osf)
	{
		if (osf == this.m_osf_id)
		{
			this.Signal();
		}
	}

	/// <summary>
	/// Showing the screen named ScreenMainMenu skips any animation and hides the overlay at once.
	/// </summary>
	private void OnUIMenuShown(MenuScreen screen)
	{
		if (screen.name == "ScreenMainMenu")
		{
			this.HideImmidiately();
		}
	}
}
