/*
 * Fires its promotion's trigger once the current session number reaches the min attribute; with
 * min 3, session 3 fires. A DONE condition reports true without checking again.
 */
using UnityEngine;
using System.Xml.Linq;

public class MinSessionCountPromotionCondition : BasePromotionCondition {

	private int m_minSession;

	public MinSessionCountPromotionCondition() {		
	}
	
	public override void Init(XElement xml) {
		base.Init(xml);

		m_minSession = xml.GetAttributeInt("min");
	}

	public override bool CheckCondition() {
		if (m_state != BasePromotionCondition.State.DONE) {
			base.CheckCondition();
			if (PlayerData.m_currentSession >= m_minSession) {
				RaiseEvent();
				return true;
			}
			return false;
		}
		return true;
	}
}
