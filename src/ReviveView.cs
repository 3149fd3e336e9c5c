/*
 * Finds the revive price and countdown labels under the given parent by child name, and holds
 * public counter and timing fields that start at zero.
 */
using UnityEngine;

public class ReviveView {
	public Transform m_parent = null;
	public UILabel m_price = null;
	public UILabel m_counterLabel = null;
	
	public float m_reviveCounter = 0f;
	public const float MAX_REVIVE_TIME = 10f;
	public float m_lastUpdate = 0f;
	public float m_dt = 0f;

	public ReviveView(Transform parent) {
		m_parent = parent;
		m_price = m_parent.FindChild("RevivePrice", false).GetComponent<UILabel>();
		m_counterLabel = m_parent.FindChild("ReviveCounter", false).GetComponent<UILabel>();
	}
}
