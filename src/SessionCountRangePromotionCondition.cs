/*
 * Fires its promotion's trigger while the current session number lies within the range attribute;
 * "2-5" covers sessions 2 through 5 inclusive. A DONE condition reports true without checking
 * again.
 */
using UnityEngine;
using System.Xml.Linq;

public class SessionCountRangePromotionCondition : BasePromotionCondition {

	private int m_minSessionIndex;
	private int m_maxSessionIndex;

	public SessionCountRangePromotionCondition() {		
	}
	
	public override void Init(XElement xml) {
		base.Init(xml);

		// Split on the dash into min and max.
		string[] minMax = xml.GetAttributeString("range").Split('-');
		m_minSessionIndex = System.Convert.ToInt32(minMax[0]);
		m_maxSessionIndex = System.Convert.ToInt32(minMax[1]);
	}

	public override bool CheckCondition() {
		if (m_state != BasePromotionCondition.State.DONE) {
			base.CheckCondition();
			if (PlayerData.m_currentSession >= m_minSessionIndex && PlayerData.m_currentSession <= m_maxSessionIndex) {
				RaiseEvent();
				return true;
			}
			return false;
		}
		return true;
	}
}
