/*
 * Fires its promotion's trigger once the player's gold or crystals fall below a balance read from
 * the condition's XML. A DONE condition reports true without checking again.
 */
using UnityEngine;
using System.Xml.Linq;

public class BelowBalancePromotionCondition : BasePromotionCondition {

	private int m_balance;
	private CurrencyType m_currencyType;

	public BelowBalancePromotionCondition() {		
	}
	
	public override void Init(XElement xml) {
		base.Init(xml);

		m_balance = xml.GetAttributeInt("balance");

		string currency = xml.GetAttributeString("currency");
		// The match ignores case, so "Gold" and "GOLD" both select gold.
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
					// The test is strictly less: with balance 100, exactly 100 gold does not fire.
					if (PlayerData.m_currencyGold < m_balance) {
						RaiseEvent();
						return true;
					}
					break;
				case CurrencyType.CRYSTALS:
					if (PlayerData.m_currencyCrystals < m_balance) {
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
