/*
 * Parses price strings of the form currency letter, colon, integer cost into PriceTag objects and
 * keeps, per item id, an ordered list of price tiers read from the "Game/Prices" file. Load must
 * run before any lookup, since it creates the table that GetPrice reads, and calling it again
 * replaces the table. GetPrice turns an id and a zero-based tier into one PriceTag or null, and
 * GetPriceString and the id overload of IsAffordable both build on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class PriceTag
{
    public int m_cost;
    public CurrencyType m_currency;

    public PriceTag()
    {
        m_cost = 0;
        m_currency = CurrencyType.GOLD;
    }

    public PriceTag(int cost, CurrencyType currency)
    {
        m_cost = cost;
        m_currency = currency;
    }

    // Currenty:cost.
    // E.g: C:100000
    public PriceTag(string s)
    {
        // This constructor cannot report failure. Without a colon, both fields keep their default
        // values. An unknown currency letter is only logged, and the cost is still parsed. A bad
        // cost leaves m_cost at 0, since int.TryParse writes 0 on failure. Only parts[0] and
        // parts[1] are read, so "C:100:5" gives 100 crystals.
        string[] parts = s.Split(new char[] { ':' });
        if (parts.Length < 2)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                EventManager.RaiseOnDebugLog("Could not parse price tag: " + s);
            }
            return;
        }
        // Only the exact strings C, c, G and g match; a leading space, as in " G", falls to the
        // default branch.
        switch (parts[0])
        {
            case "C":
            case "c":
                m_currency = CurrencyType.CRYSTALS;
                break;
            case "g":
            case "G":
                m_currency = CurrencyType.GOLD;
                break;
            default:
                if (GameManager.DEBUG_ENABLED)
                {
                    EventManager.RaiseOnDebugLog("Could not determine currency type for: " + s);
                }
                break;
        }

        if (!int.TryParse(parts[1], out m_cost))
        {
            if (GameManager.DEBUG_ENABLED)
            {
                EventManager.RaiseOnDebugLog("Could not parse cost value for: " + s);
            }
        }
    }

    /// <summary>
    /// Reads the same format as the string constructor but returns false at the first failure.
    /// Fields are written as parsing goes, so after a false return the currency may already have
    /// changed. After a bad number, m_cost is 0.
    /// </summary>
    public bool FromString(string s)
    {
        string[] parts = s.Split(new char[] { ':' });
        if (parts.Length < 2)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                EventManager.RaiseOnDebugLog("Could not parse price tag: " + s);
            }
            return false;
        }
        switch (parts[0])
        {
            case "C":
            case "c":
                m_currency = CurrencyType.CRYSTALS;
                break;
            case "g":
            case "G":
                m_currency = CurrencyType.GOLD;
                break;
            default:
                if (GameManager.DEBUG_ENABLED)
                {
                    EventManager.RaiseOnDebugLog("Could not determine currency type for: " + s);
                }
                return false;
        }

        if (!int.TryParse(parts[1], out m_cost))
        {
            if (GameManager.DEBUG_ENABLED)
            {
                EventManager.RaiseOnDebugLog("Could not parse cost value for: " + s);
            }
            return false;
        }
        return true;
    }
}

public static class PriceData
{
    static Dictionary<string, List<PriceTag>> m_price_table;

    public static void Load()
    {
        m_price_table = new Dictionary<string, List<PriceTag>>();

        XDocument doc = FileManager.m_instance.GetFile("Game/Prices");
        IEnumerable<XElement> elements = XMLHelper.GetElements("prices/*", doc);
        // Each child of the prices root is one item: its local name is the id and its text is a
        // comma-separated tier list, so <item>G:100,C:5</item> gives tier 0 = 100 gold and tier 1
        // = 5 crystals. When a name repeats, the first element is kept.
        foreach (XElement element in elements)
        {
            if (m_price_table.ContainsKey(element.Name.LocalName))
            {
                if (GameManager.DEBUG_ENABLED)
                {
                    EventManager.RaiseOnDebugLog("Duplicate price entry found for - " + element.Name);
                }
                continue;
            }

            List<PriceTag> tiers = new List<PriceTag>();
            string[] prices = element.Value.Split(new char[]{','});
            foreach (var price in prices)
            {
                var tag = new PriceTag();
                // Entries that fail to parse are dropped rather than kept as gaps, so later tiers
                // shift down: "G:100,X:7,C:5" stores C:5 as tier 1.
                if (tag.FromString(price))
                {
                    tiers.Add(tag);
                }
            }

            // An item with no valid entries gets no key, so GetPrice reports it as missing.
            if (tiers.Count > 0)
            {
                m_price_table[element.Name.LocalName] = tiers;
            }
        }
    }

    public static PriceTag GetPrice(string id, int tier)
    {
        if (m_price_table.ContainsKey(id))
        {
            if (tier < m_price_table[id].Count)
            {
                return m_price_table[id][tier];
            }
            else
            {
                if (GameManager.DEBUG_ENABLED)
                {
                    EventManager.RaiseOnDebugLog("Could not find tier entry " + tier + " for item - " + id);
                }
                return null;
            }
        }
        else
        {
            if (GameManager.DEBUG_ENABLED)
            {
                EventManager.RaiseOnDebugLog("Could not find price entry for id - " + id);
            }
            return null;
        }
    }

    /// <summary>
    /// Returns only the cost digits, such as "100", with no currency name, or "Unavailable" when no
    /// price is found.
    /// </summary>
    public static string GetPriceString(string id, int tier)
    {
        string s = "Unavailable";
        PriceTag pt = GetPrice(id, tier);
        if (pt != null)
        {
            string currencyName = string.Empty;

            switch (pt.m_currency)
            {
                case CurrencyType.CRYSTALS:
                    currencyName = "Crystals";
                    break;
                case CurrencyType.GOLD:
                    currencyName = "Gold";
                    break;
                default:
                    break;
            }
            s = pt.m_cost.ToString();
        }
        return s;
    }

    /// <summary>
    /// An exact balance counts as affordable; a missing price or a currency other than crystals or
    /// gold gives false.
    /// </summary>
    public static bool IsAffordable(string id, int tier)
    {
        PriceTag pt = GetPrice(id, tier);
        if (pt == null)
        {
            return false;
        }
        switch (pt.m_currency)
        {
            case CurrencyType.CRYSTALS:
                if (PlayerData.m_currencyCrystals >= pt.m_cost)
                {
                    return true;
                }
                break;
            case CurrencyType.GOLD:
                if (PlayerData.m_currencyGold >= pt.m_cost)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public static bool IsAffordable(PriceTag pricetag)
    {
        if (pricetag == null)
        {
            return false;
        }
        switch (pricetag.m_currency)
        {
            case CurrencyType.CRYSTALS:
                if (PlayerData.m_currencyCrystals >= pricetag.m_cost)
                {
                    return true;
                }
                break;
            case CurrencyType.GOLD:
                if (PlayerData.m_currencyGold >= pricetag.m_cost)
                {
                    return true;
                }
                break;
        }
        return false;
    }
}
