/*
 * Fires its promotion's trigger when exactly time whole days have passed since another promotion's
 * recorded use, looked up by promotion_id in the player's promotion history.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

public class TimeFromOtherPromotionCondition : BasePromotionCondition {

	private string m_otherPromotionID;
	private int m_time;

	public TimeFromOtherPromotionCondition() {		
	}
	
	public override void Init(XElement xml) {
		base.Init(xml);

		m_otherPromotionID = xml.GetAttributeString("promotion_id");
		m_time = xml.GetAttributeInt("time");
	}

	public override bool CheckCondition() {
		if (m_state != BasePromotionCondition.State.DONE) {
			base.CheckCondition();
			if (PlayerData.m_promotionsHistory.ContainsKey(m_otherPromotionID)) {
				PromotionHistory history = PlayerData.m_promotionsHistory[m_otherPromotionID];
				DateTime today = DateTime.Now;
				// Counts the days from that date's midnight to now, truncated: after a use at any
				// hour of day D with time 2, it fires only on day D+2.
				if (today.Subtract((DateTime.Parse(history.date)).Date).Days == m_time) {
					RaiseEvent();
					return true;
				}
			}
			return false;
		}
		return true;
	}
}
