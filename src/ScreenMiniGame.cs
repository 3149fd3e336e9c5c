/*
 * Shows the daily bonus screen. Five slots, Result0 to Result4, stand for bonus days 1 to 5 and
 * are drawn as completed, current or locked according to PlayerData.m_bonusDays. The current day's
 * gold and crystal bonus fill the two labels. Leaving by OK or Escape calls PlayMiniGame on the
 * MiniGameManager before switching to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenMiniGame : MenuScreen
{
	/// <summary>
	/// Holds one slot's four sprites, found by child name, and toggles them for a display state.
	/// </summary>
	private class MiniGameResult
	{
		private UISprite m_foreground;
		private UISprite m_rays;
		private UISprite m_mark;
		private UISprite m_selected;
		
		public MiniGameResult(Transform parent)
		{
			m_foreground = UnityEx.FindTransform(parent, "Foreground", false).GetComponent<UISprite>();
			m_rays = UnityEx.FindTransform(parent, "Ray", false).GetComponent<UISprite>();
			m_mark = UnityEx.FindTransform(parent, "Mark", false).GetComponent<UISprite>();
			m_selected = UnityEx.FindTransform(parent, "Selection", false).GetComponent<UISprite>();
		}
		
		public enum DisplayState
		{
			COMPLETED,
			CURRENT,
			LOCKED			
		}
		
		/// <summary>
		/// The icon sprite is set and sized to its pixels in every state. Completed shows the mark,
		/// current shows rays and selection, and locked shows neither and dims the icon to 0.6
		/// alpha.
		/// </summary>
		public void Show(DisplayState state, string foregroundSprite)
		{
			m_foreground.spriteName = foregroundSprite;
			m_foreground.MakePixelPerfect();
			
			if (state == DisplayState.COMPLETED)
			{
				m_mark.gameObject.SetActive(true);
				m_rays.gameObject.SetActive(false);
				m_foreground.alpha = 1.0f;
				m_selected.gameObject.SetActive(false);
			}
			else if (state == DisplayState.CURRENT)
			{
				m_mark.gameObject.SetActive(false);
				m_rays.gameObject.SetActive(true);
				m_foreground.alpha = 1.0f;
				m_selected.gameObject.SetActive(true);
			}
			else if (state == DisplayState.LOCKED)
			{
				m_mark.gameObject.SetActive(false);
				m_rays.gameObject.SetActive(false);
				m_foreground.alpha = 0.6f;
				m_selected.gameObject.SetActive(false);
			}
		}
	}
	
	private UILabel m_goldBonus;
	private UILabel m_crystalBonus;
	
	private List<MiniGameResult> m_results;
	
	private MiniGameManager m_miniGameManager;
	
	private void Awake()
	{
		base.Awake();
		
		m_miniGameManager = FindObjectOfType(typeof(MiniGameManager)) as MiniGameManager;
		
		m_goldBonus = UnityEx.FindTransform(transform, "GoldBonusLabel", false).GetComponent<UILabel>();
		m_crystalBonus = UnityEx.FindTransform(transform, "CrystalBonusLabel", false).GetComponent<UILabel>();
		
		m_results = new List<MiniGameResult>();
		m_results.Add(new MiniGameResult(UnityEx.FindTransform(transform, "Result0", false)));
		m_results.Add(new MiniGameResult(UnityEx.FindTransform(transform, "Result1", false)));
		m_results.Add(new MiniGameResult(UnityEx.FindTransform(transform, "Result2", false)));
		m_results.Add(new MiniGameResult(UnityEx.FindTransform(transform, "Result3", false)));
		m_results.Add(new MiniGameResult(UnityEx.FindTransform(transform, "Result4", false)));
	}
	
	public override void Show(string param = null)
	{
		base.Show(param);
		
		// Example with m_bonusDays = 3: slots 0 and 1 are completed, slot 2 is current and fills
		// the bonus labels, slots 3 and 4 are locked. With 0, no slot is current and the labels
		// keep their previous text.
		for (int i = 0; i < m_results.Count; i++)
		{
			MiniGameRewardProperties props = m_miniGameManager.GetBonusForDay(i + 1); // Bonus day starts at 1 not at 0
			// A day with no reward properties leaves its slot as it was last drawn.
			if (props != null)
			{
				if (i == PlayerData.m_bonusDays - 1) // We show the previous day selection (we have already increased)
				{
					m_results[i].Show(MiniGameResult.DisplayState.CURRENT, props.iconName);
					m_goldBonus.text = props.goldBonus.ToString();
					m_crystalBonus.text = props.crystalBonus.ToString();
				}
				else if (i < PlayerData.m_bonusDays)
				{
					m_results[i].Show(MiniGameResult.DisplayState.COMPLETED, props.iconName);
				}
				else
				{
					m_results[i].Show(MiniGameResult.DisplayState.LOCKED, props.iconName);
				}
			}
		}
	}
	
	//----------------------------------------------------------------------------------
	// Update Methods
	//----------------------------------------------------------------------------------
	public void Update()
	{
		base.Update();
		
		// Escape does the same as the OK button.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			m_miniGameManager.PlayMiniGame();
			m_menuManager.SetScreen("ScreenMainMenu", null, false);
		}
	}
	
	//----------------------------------------------------------------------------------
	// On Click Event
	//----------------------------------------------------------------------------------	
	public override void OnClick(GameObject button)
	{
		base.OnClick(button);
		
		if (button.name == "ButtonOk")
		{
			m_miniGameManager.PlayMiniGame();
			m_menuManager.SetScreen("ScreenMainMenu", null, false);
		}
	}
}
