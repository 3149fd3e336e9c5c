/*
 * Fires its promotion's trigger when the player's gold or crystals lie strictly between two bounds
 * read from the condition's XML. A DONE condition reports true without checking again.
 */
using UnityEngine;
using System.Xml.Linq;

public class BalanceRangePromotionCondition : BasePromotionCondition {

	private int m_balanceMin;
	private int m_balanceMax;
	private CurrencyType m_currencyType;
	
	public BalanceRangePromotionCondition() {		
	}
	
	public override void Init(XElement xml) {
		base.Init(xml);

		// The range is written as min-max, such as "100-500". A value without a dash has no second
		// part to read.
		string[] minMax = xml.GetAttributeString("balance_range").Split('-');
		m_balanceMin = System.Convert.ToInt32(minMax[0]);
		m_balanceMax = System.Convert.ToInt32(minMax[1]);

		string currency = xml.GetAttributeString("currency");
		switch (currency.ToLower()) {
			case "crystals" :
					m_currencyType = CurrencyType.CRYSTALS;
				break;
			case "gold" :
					m_currencyType = CurrencyType.GOLD;
				break;
			}
	}

	public override bool CheckCondition() {

		if (m_state != BasePromotionCondition.State.DONE) {
			base.CheckCondition();
			switch (m_currencyType) {
				case CurrencyType.GOLD:
					// Both bounds are exclusive: with "100-500", 100 and 500 do not fire, but 101
					// does.
					if (PlayerData.m_currencyGold > m_balanceMin && PlayerData.m_currencyGold < m_balanceMax) {
						RaiseEvent();
						return true;
					}
					break;
				case CurrencyType.CRYSTALS:
					if (PlayerData.m_currencyCrystals > m_balanceMin && PlayerData.m_currencyCrystals < m_balanceMax) {
						RaiseEvent();
						return true;
					}
					break;
			}
			return false;
		}
		return true;
	}
}
