/*
 * Represents one upgrade, currency pack or offer-wall entry in the store, built from an XML node
 * whose "level" children give each purchasable level in order. Refresh copies the player's saved
 * level for the item's stat into m_currentLevel, which indexes m_levelProperties in every other
 * method, so it should run before the item is shown or bought. Buy deducts gold or crystals,
 * raises the matching PlayerData level and raises events, while real-money packs only start a
 * store transaction. GetVisualLevelProperties turns the current state into a
 * StoreItemVisualProperties value.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class StoreItem : BaseStoreItem
{
    /// <summary>
    /// Set from the type string in the constructor; it selects which PlayerData level Buy
    /// increments and Refresh reads.
    /// </summary>
    protected StoreItemType m_type;
    /// <summary>
    /// Zero-based index into m_levelProperties. It starts at 0 and is changed only by Refresh and
    /// by non-pack purchases in Buy.
    /// </summary>
    private int m_currentLevel;
    private string m_buttonName;

    /// <summary>
    /// Sets the type, reads the button name, then builds the level list through Init;
    /// m_currentLevel stays 0 until Refresh runs.
    /// </summary>
    public StoreItem(string type, XElement node)
    {
        // Strings are matched exactly; an unrecognised string leaves m_type at the enum's default
        // value.
        switch (type)
        {
            case "BALLISTA_ARROW_RADIUS":
                m_type = StoreItemType.BALLISTA_ARROW_RADIUS;
                break;
            case "BALLISTA_ARROW_SPEED":
                m_type = StoreItemType.BALLISTA_ARROW_SPEED;
                break;
            case "BALLISTA_RATE_OF_FIRE":
                m_type = StoreItemType.BALLISTA_RATE_OF_FIRE;
                break;
            case "BALLISTA_CRITICAL":
                m_type = StoreItemType.BALLISTA_CRITICAL;
                break;
            case "WALL":
                m_type = StoreItemType.WALL;
                break;
            case "ELEMENTAL_EARTH_NUM_OF_BOULDERS":
                m_type = StoreItemType.ELEMENTAL_EARTH_NUM_OF_BOULDERS;
                break;
            case "ELEMENTAL_EARTH_BOULDER_STAY":
                m_type = StoreItemType.ELEMENTAL_EARTH_BOULDER_STAY;
                break;
            case "ELEMENTAL_ICE_SLOW":
                m_type = StoreItemType.ELEMENTAL_ICE_SLOW;
                break;
            case "ELEMENTAL_ICE_FREEZE":
                m_type = StoreItemType.ELEMENTAL_ICE_FREEZE;
                break;
            case "ELEMENTAL_FIRE_TRAP_TIME":
                m_type = StoreItemType.ELEMENTAL_FIRE_TRAP_TIME;
                break;
            case "ELEMENTAL_FIRE_BURN_TIME":
                m_type = StoreItemType.ELEMENTAL_FIRE_BURN_TIME;
                break;
            case "MANA_SIZE":
                m_type = StoreItemType.MANA_SIZE;
                break;
            case "MANA_RECHARGE":
                m_type = StoreItemType.MANA_RECHARGE;
                break;
            case "PICKUP_HEALTH":
                m_type = StoreItemType.PICKUP_HEALTH;
                break;
            case "PICKUP_SHIELD":
                m_type = StoreItemType.PICKUP_SHIELD;
                break;
            case "PICKUP_GOLD":
                m_type = StoreItemType.PICKUP_GOLD;
                break;
            case "PICKUP_MANA":
                m_type = StoreItemType.PICKUP_MANA;
                break;
            case "LUCK":
                m_type = StoreItemType.LUCK;
                break;
            case "SCAVENGE":
                m_type = StoreItemType.SCAVENGE;
                break;
            case "CRYSTAL_PACK":
                m_type = StoreItemType.CRYSTAL_PACK;
                break;
            case "GOLD_PACK":
                m_type = StoreItemType.GOLD_PACK;
                break;
            case "COIN_DOUBLER":
                m_type = StoreItemType.COIN_DOUBLER;
                break;
            case "OFFER_WALL_TRIALPAY":
                m_type = StoreItemType.OFFER_WALL_TRIALPAY;
                break;
            case "OFFER_WALL_SUPERSONIC":
                m_type = StoreItemType.OFFER_WALL_SUPERSONIC;
                break;
        }
        // A missing button_name attribute gives an empty string.
        m_buttonName = XMLHelper.GetAttributeString(node, "button_name", string.Empty);
        Init(node);
    }

    protected override void Init(XElement node)
    {
        // Builds one StoreItemProperties per "level" child in document order, so entry i describes
        // level i; any previous list is replaced.
        m_levelProperties = new List<StoreItemProperties>();
        IEnumerable<XElement> childs = XMLHelper.GetElements("level", node);
        foreach (XElement child in childs)
        {
            StoreItemProperties levelProperties = new StoreItemProperties(child);
            m_levelProperties.Add(levelProperties);
        }
    }

    public override bool Buy()
    {
        // The last entry of an upgrade is never bought. With 4 entries, levels 0 to 2 can be
        // purchased, and at level 3 Buy returns false. Currency packs and the coin doubler skip
        // this cap because their level never advances.
        if (m_currentLevel >= m_levelProperties.Count - 1 && m_type != StoreItemType.CRYSTAL_PACK && m_type != StoreItemType.GOLD_PACK && m_type != StoreItemType.COIN_DOUBLER)
        {
            return false;
        }

        // Holds the balance of the currency not spent: the gold balance when paying crystals, and
        // the crystal balance when paying gold. It is passed on in the completion event.
        int prevResource = 0;

        // The balance is checked before anything is deducted, so a failed check returns false with
        // no state changed. Real-money prices deduct nothing here.
        switch (m_levelProperties[m_currentLevel].currencyType)
        {
            case CurrencyType.CRYSTALS:
                if (PlayerData.m_currencyCrystals < m_levelProperties[m_currentLevel].price)
                {
                    return false;
                }
                PlayerData.m_currencyCrystals -= (int)m_levelProperties[m_currentLevel].price;
                prevResource = PlayerData.m_currencyGold;
                break;
            case CurrencyType.GOLD:
                if (PlayerData.m_currencyGold < m_levelProperties[m_currentLevel].price)
                {
                    return false;
                }
                PlayerData.m_currencyGold -= (int)m_levelProperties[m_currentLevel].price;
                prevResource = PlayerData.m_currencyCrystals;
                break;
            case CurrencyType.REAL_MONEY:
                break;
        }

        // Each upgrade type raises its own PlayerData level. Elemental upgrades also raise the
        // elemental upgrade event, and luck raises the stat upgrade event that PropertiesManager
        // handles by updating wave probabilities. Packs and the coin doubler only start a store
        // transaction with the level's android store id.
        switch (m_type)
        {
            case StoreItemType.BALLISTA_ARROW_RADIUS:
                PlayerData.m_ballistaArrowRadiusLevel++;
                break;
            case StoreItemType.BALLISTA_ARROW_SPEED:
                PlayerData.m_ballistaArrowSpeedLevel++;
                break;
            case StoreItemType.BALLISTA_RATE_OF_FIRE:
                PlayerData.m_ballistaRateOfFireLevel++;
                break;
            case StoreItemType.BALLISTA_CRITICAL:
                PlayerData.m_ballistaCriticalLevel++;
                break;
            case StoreItemType.WALL:
                PlayerData.m_wallHealthLevel++;
                break;
            case StoreItemType.ELEMENTAL_EARTH_NUM_OF_BOULDERS:
                PlayerData.m_earthNumOfBouldersLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
                break;
            case StoreItemType.ELEMENTAL_EARTH_BOULDER_STAY:
                PlayerData.m_earthDurationLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
                break;
            case StoreItemType.ELEMENTAL_ICE_SLOW:
                PlayerData.m_iceSlowDurationLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
                break;
            case StoreItemType.ELEMENTAL_ICE_FREEZE:
                PlayerData.m_iceFreezeChanceLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
                break;
            case StoreItemType.ELEMENTAL_FIRE_TRAP_TIME:
                PlayerData.m_fireTrapDurationLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
                break;
            case StoreItemType.ELEMENTAL_FIRE_BURN_TIME:
                PlayerData.m_fireBurnDurationLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
                break;
            case StoreItemType.MANA_SIZE:
                PlayerData.m_manaSizeLevel++;
                break;
            case StoreItemType.MANA_RECHARGE:
                PlayerData.m_manaRechargeLevel++;
                break;
            case StoreItemType.PICKUP_HEALTH:
                PlayerData.m_pickupHealthLevel++;
                break;
            case StoreItemType.PICKUP_SHIELD:
                PlayerData.m_pickupShieldLevel++;
                break;
            case StoreItemType.PICKUP_GOLD:
                PlayerData.m_pickupGoldLevel++;
                break;
            case StoreItemType.PICKUP_MANA:
                PlayerData.m_pickupManaLevel++;
                break;
            case StoreItemType.LUCK:
                PlayerData.m_luckLevel++;
                EventManager.RaiseOnPlayerStatUpgradeSuccess(UpgradeStat.LUCK);
                break;
            case StoreItemType.SCAVENGE:
                PlayerData.m_scavengeLevel++;
                break;
            case StoreItemType.CRYSTAL_PACK:
                EventManager.RaiseOnStoreCrystalsStartingTransaction(m_levelProperties[m_currentLevel].androidStoreId);
                break;
            case StoreItemType.GOLD_PACK:
                EventManager.RaiseOnStoreGoldStartingTransaction(m_levelProperties[m_currentLevel].androidStoreId);
                break;
            case StoreItemType.COIN_DOUBLER:
                EventManager.RaiseOnStoreCoinDoublerStartingTransaction(m_levelProperties[m_currentLevel].androidStoreId);
                break;
        }
        // Only upgrades advance m_currentLevel and report completion here. The event reads entry
        // m_currentLevel - 1, the level just bought, and sends the new level number; buying level
        // 0 reports entry 0's price and "1".
        if (m_type != StoreItemType.CRYSTAL_PACK && m_type != StoreItemType.GOLD_PACK && m_type != StoreItemType.COIN_DOUBLER)
        {
            m_currentLevel++;

            EventManager.RaiseOnStoreItemTransactionComplete(m_type.ToString(), m_levelProperties[m_currentLevel - 1].price.ToString(), m_levelProperties[m_currentLevel - 1].currencyType.ToString(), prevResource.ToString(), true, m_currentLevel.ToString());
        }

        // For packs and the coin doubler, true means only that the transaction was started.
        return true;
    }

    public override void Refresh()
    {
        // The stored PlayerData level is used directly as the index into m_levelProperties. Pack,
        // coin doubler and offer-wall items fall through with m_currentLevel unchanged.
        switch (m_type)
        {
            case StoreItemType.BALLISTA_ARROW_RADIUS:
                m_currentLevel = PlayerData.m_ballistaArrowRadiusLevel;
                break;
            case StoreItemType.BALLISTA_ARROW_SPEED:
                m_currentLevel = PlayerData.m_ballistaArrowSpeedLevel;
                break;
            case StoreItemType.BALLISTA_RATE_OF_FIRE:
                m_currentLevel = PlayerData.m_ballistaRateOfFireLevel;
                break;
            case StoreItemType.BALLISTA_CRITICAL:
                m_currentLevel = PlayerData.m_ballistaCriticalLevel;
                break;
            case StoreItemType.WALL:
                m_currentLevel = PlayerData.m_wallHealthLevel;
                break;
            case StoreItemType.ELEMENTAL_EARTH_NUM_OF_BOULDERS:
                m_currentLevel = PlayerData.m_earthNumOfBouldersLevel;
                break;
            case StoreItemType.ELEMENTAL_EARTH_BOULDER_STAY:
                m_currentLevel = PlayerData.m_earthDurationLevel;
                break;
            case StoreItemType.ELEMENTAL_ICE_SLOW:
                m_currentLevel = PlayerData.m_iceSlowDurationLevel;
                break;
            case StoreItemType.ELEMENTAL_ICE_FREEZE:
                m_currentLevel = PlayerData.m_iceFreezeChanceLevel;
                break;
            case StoreItemType.ELEMENTAL_FIRE_TRAP_TIME:
                m_currentLevel = PlayerData.m_fireTrapDurationLevel;
                break;
            case StoreItemType.ELEMENTAL_FIRE_BURN_TIME:
                m_currentLevel = PlayerData.m_fireBurnDurationLevel;
                break;
            case StoreItemType.MANA_SIZE:
                m_currentLevel = PlayerData.m_manaSizeLevel;
                break;
            case StoreItemType.MANA_RECHARGE:
                m_currentLevel = PlayerData.m_manaRechargeLevel;
                break;
            case StoreItemType.PICKUP_HEALTH:
                m_currentLevel = PlayerData.m_pickupHealthLevel;
                break;
            case StoreItemType.PICKUP_SHIELD:
                m_currentLevel = PlayerData.m_pickupShieldLevel;
                break;
            case StoreItemType.PICKUP_GOLD:
                m_currentLevel = PlayerData.m_pickupGoldLevel;
                break;
            case StoreItemType.PICKUP_MANA:
                m_currentLevel = PlayerData.m_pickupManaLevel;
                break;
            case StoreItemType.LUCK:
                m_currentLevel = PlayerData.m_luckLevel;
                break;
            case StoreItemType.SCAVENGE:
                m_currentLevel = PlayerData.m_scavengeLevel;
                break;
            case StoreItemType.CRYSTAL_PACK:
                break;
            case StoreItemType.GOLD_PACK:
                break;
            case StoreItemType.COIN_DOUBLER:
                break;
        }
    }

    public StoreItemVisualProperties GetVisualLevelProperties()
    {
        // Branch order matters: packs, the coin doubler and offer walls are handled before the
        // max-level test, since their level never advances. For these, the first flag is true for
        // packs and the TrialPay wall, the inverse of m_coinDoublerEnabled for the coin doubler,
        // and true for SuperSonic only while it has campaigns.
        if (m_type == StoreItemType.CRYSTAL_PACK || m_type == StoreItemType.GOLD_PACK)
        {
            return new StoreItemVisualProperties(true, m_levelProperties[m_currentLevel], m_type, false, m_buttonName);
        }
        else if (m_type == StoreItemType.COIN_DOUBLER)
        {
            return new StoreItemVisualProperties(!PlayerData.m_coinDoublerEnabled, m_levelProperties[m_currentLevel], m_type, PlayerData.m_coinDoublerEnabled, m_buttonName);
        }
        else if (m_type == StoreItemType.OFFER_WALL_TRIALPAY)
        {
            return new StoreItemVisualProperties(true, m_levelProperties[m_currentLevel], m_type, false, m_buttonName);
        }
        else if (m_type == StoreItemType.OFFER_WALL_SUPERSONIC)
        {
            var numOfCampaigns = GameManager.instance.m_offerWallsManager.GetNumberOfCampaigns(OfferWallType.SUPERSONIC);
            var available = numOfCampaigns > 0 ? true : false;
            return new StoreItemVisualProperties(available, m_levelProperties[m_currentLevel], m_type, !available, m_buttonName);
        }
        else if (m_currentLevel >= m_levelProperties.Count - 1)
        {
            // At the cap, the previous entry, which is the last level bought, is shown with the
            // first flag false and the fourth true; with 4 entries at level 3, entry 2 is shown.
            return new StoreItemVisualProperties(false, m_levelProperties[m_currentLevel - 1], m_type, true, m_buttonName);
        }
        else if (PlayerData.m_playerLevel >= m_levelProperties[m_currentLevel].requiredLevel)
        {
            // Below the cap, the current entry is shown, and the first flag tells whether the
            // player level reaches that entry's requiredLevel.
            return new StoreItemVisualProperties(true, m_levelProperties[m_currentLevel], m_type, false, m_buttonName);
        }
        else
        {
            return new StoreItemVisualProperties(false, m_levelProperties[m_currentLevel], m_type, false, m_buttonName);
        }
    }

    public bool CheckIfCanBuy()
    {
        // Applies the same balance test as Buy without deducting anything; a real-money price
        // returns false.
        switch (m_levelProperties[m_currentLevel].currencyType)
        {
            case CurrencyType.CRYSTALS:
                if (PlayerData.m_currencyCrystals >= m_levelProperties[m_currentLevel].price)
                {
                    return true;
                }
                break;
            case CurrencyType.GOLD:
                if (PlayerData.m_currencyGold >= m_levelProperties[m_currentLevel].price)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public void ShowOfferWall()
    {
        // Other types do nothing.
        switch (m_type)
        {
            case StoreItemType.OFFER_WALL_TRIALPAY:
                GameManager.instance.m_offerWallsManager.Show(OfferWallType.TRIALPAY);
                break;
            case StoreItemType.OFFER_WALL_SUPERSONIC:
                GameManager.instance.m_offerWallsManager.Show(OfferWallType.SUPERSONIC);
                break;
        }
    }

    public bool CheckIfUnlocked()
    {
        // Compares against the required level of the entry at m_currentLevel, which for a maxed
        // upgrade is the cap entry.
        if (PlayerData.m_playerLevel >= m_levelProperties[m_currentLevel].requiredLevel)
        {
            return true;
        }
        return false;
    }

    public string GetStoreId()
    {
        // Like the getters below, this reads the entry at m_currentLevel, so the result depends on
        // Refresh having run.
        return m_levelProperties[m_currentLevel].androidStoreId;
    }

    public bool IsNewTier()
    {
        return m_levelProperties[m_currentLevel].newTier;
    }

    public string GetIconName()
    {
        return m_levelProperties[m_currentLevel].icon;
    }

    public int currentLevel
    {
        get
        {
            return m_currentLevel;
        }
    }

    public string buttonName
    {
        get
        {
            return m_buttonName;
        }
    }

    public StoreItemType type
    {
        get
        {
            return m_type;
        }
    }
}
