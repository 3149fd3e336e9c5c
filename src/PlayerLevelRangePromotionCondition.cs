/*
 * Fires its promotion's trigger while the player level lies within a level_range such as "5-10",
 * with both ends inclusive. A DONE condition reports true without checking again.
 */
using UnityEngine;
using System.Xml.Linq;

public class PlayerLevelRangePromotionCondition : BasePromotionCondition {

	private int m_minLevel;
	private int m_maxLevel;

	public PlayerLevelRangePromotionCondition() {		
	}
	
	public override void Init(XElement xml) {
		base.Init(xml);

		// A range without a dash has no second part to read.
		string[] levelRange = xml.GetAttributeString("level_range").Split('-');
		m_minLevel = System.Convert.ToInt32(levelRange[0]);
		m_maxLevel = System.Convert.ToInt32(levelRange[1]);
	}

	public override bool CheckCondition() {
		if (m_state != BasePromotionCondition.State.DONE) {
			base.CheckCondition();
			if (PlayerData.m_playerLevel >= m_minLevel && PlayerData.m_playerLevel <= m_maxLevel) {
				RaiseEvent();
				return true;
			}
			return false;
		}
		return true;
	}
}
