using UnityEngine;
using System.Collections.Generic;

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
	
	public void Start() {
	}
	
	#endregion
	
	#region Private functions.

	#endregion
	
	#region Public functions.

	public Promotion GetPromotion() {
		return null;
	}

	public void CheckPromotions() {
	}

	public void AddPromotion(Promotion promotion) {
	}

	public void SortPromotions() {
	}

	private void OnSessionTimeout() {
	}

	#endregion
}
