using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class PromotionsManager : MonoBehaviour {
	
	#region ENUM / CLASSES

	/// <summary>
	/// Highest number of history entries kept per promotion.
	/// </summary>
	private const int PROMOTION_HISTORY_LIMIT = 10;

	private enum State {		
		READY,
		SHOWING,
		DISABLED
	}
	
	#endregion
	
	#region Private variables.

	private List<Promotion> m_idlePromotions;
	private List<Promotion> m_availablePromotions;
	
	private ScreenPromotion m_screen;

	#endregion
	
	#region Public variables.

	private int m_timesPerSession;
	/// <summary>
	/// Used when the data gives no per-session limit; one promotion per session.
	/// </summary>
	private int m_defaultTimesPerSession = 1;
	
	#endregion
	
	#region MonoBehaviour functions.

	public void Awake() {
		m_availablePromotions = new List<Promotion>();
		m_idlePromotions = new List<Promotion>();
		
		// Takes the first ScreenPromotion in the scene at Awake; this is null if none exists yet.
		m_screen = FindObjectOfType(typeof(ScreenPromotion)) as ScreenPromotion;
	}

	public void OnEnable() {
		// This subscription is paired with the removal in OnDisable, so a disabled manager gets no
		// session timeouts.
		EventManager.OnSessionTimeout += OnSessionTimeout;
	}
	
	public void OnDisable() {
		EventManager.OnSessionTimeout -= OnSessionTimeout;
	}
	
	/// <summary>
	/// Loads Game/Promotions: one child object per promotion, idle until one of its conditions
	/// fires.
	/// </summary>
	public void Start() {
		XDocument doc = FileManager.m_instance.GetFile("Game/Promotions");
		foreach (XElement node in XMLHelper.GetElements("promotions/promotion", doc)) {
			GameObject go = new GameObject(node.GetAttributeString("id"));
			go.transform.parent = transform;
			Promotion promotion = go.AddComponent<Promotion>();
			m_idlePromotions.Add(promotion);
			promotion.Init(node);
		}
	}
	
	#endregion
	
	#region Private functions.

	/// <summary>
	/// False once the promotion was used and it is single use, or when it was used max_per_day
	/// times today.
	/// </summary>
	private bool CheckHistory(Promotion promotion) {
		PromotionHistory history;
		if (!PlayerData.m_promotionsHistory.TryGetValue(promotion.id, out history)) {
			return true;
		}
		if (!promotion.multipleUsage) {
			return false;
		}
		return DateTime.Parse(history.date).Date != DateTime.Now.Date || history.count < promotion.maxPerDay;
	}

	#endregion
	
	#region Public functions.

	/// <summary>
	/// The available promotion of highest priority that is for one of the player's segments,
	/// within its dates and its history limits, while this session has shown fewer than
	/// m_defaultTimesPerSession. It is handed to ScreenPromotion, which shows it next.
	/// </summary>
	public Promotion GetPromotion() {
		CheckPromotions();
		if (m_timesPerSession >= m_defaultTimesPerSession) {
			return null;
		}
		foreach (Promotion promotion in m_availablePromotions) {
			if (promotion.ContainsSegmentID() && DateTime.Now >= promotion.startDate && DateTime.Now <= promotion.endDate && CheckHistory(promotion)) {
				m_timesPerSession++;
				m_screen.ApplyPromotion(promotion);
				return promotion;
			}
		}
		return null;
	}

	/// <summary>
	/// Checks the conditions of the idle promotions again; one that fires comes back through
	/// AddPromotion.
	/// </summary>
	public void CheckPromotions() {
		foreach (Promotion promotion in m_idlePromotions.ToArray()) {
			promotion.CheckConditions();
		}
	}

	public void AddPromotion(Promotion promotion) {
		if (!m_availablePromotions.Contains(promotion)) {
			m_idlePromotions.Remove(promotion);
			m_availablePromotions.Add(promotion);
			SortPromotions();
		}
	}

	/// <summary>
	/// Highest priority first.
	/// </summary>
	public void SortPromotions() {
		m_availablePromotions.Sort((a, b) => b.priority.CompareTo(a.priority));
	}

	private void OnSessionTimeout() {
		m_timesPerSession = 0;
	}

	#endregion
}
