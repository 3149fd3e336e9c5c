/*
 * Serves battle and level reward bonuses and per-enemy-tier rewards from a ScoreProperties built
 * from the "scores" element of an XML document. Init must be called before any getter, since every
 * getter reads m_properties. Battle lookups are zero-based and clamp to the last entry. Level
 * lookups are one-based and grow geometrically past the end of the table.
 */
using System.Xml.Linq;
using UnityEngine;

public class ScoreManager
{
    private static ScoreProperties m_properties;

    public ScoreManager()
    {
    }

    public static void Init(XDocument doc)
    {
        XElement node = XMLHelper.GetElement("scores", doc);
        m_properties = new ScoreProperties(node);
    }

    public static int GetCrystalsBonusForBattle(int battle)
    {
        // A battle index past the table reuses the last entry; for example, with 3 entries, battle
        // 7 returns entry 2's bonus.
        if(battle < m_properties.battleBonuses.Count)
        {
            return m_properties.battleBonuses[battle].crystalsBonus;
        }
        else
        {
            return m_properties.battleBonuses[m_properties.battleBonuses.Count - 1].crystalsBonus;
        }
    }

    public static int GetGoldBonusForBattle(int battle)
    {
        if (battle < m_properties.battleBonuses.Count)
        {
            return m_properties.battleBonuses[battle].goldBonus;
        }
        else
        {
            return m_properties.battleBonuses[m_properties.battleBonuses.Count - 1].goldBonus;
        }
    }

    public static int GetCrystalsBonusForLevel(int level)
    {
        // Levels are one-based: level 1 reads entry 0. From level Count onward, the last entry is
        // scaled by (1 + levelEndlessDelta / 100) raised to the power level - Count. With 5
        // entries, a last bonus of 100 and a delta of 100, level 5 gives 100 and level 7 gives
        // 400. The result is truncated to an int.
        if (level >= m_properties.levelBonuses.Count)
        {
            return (int)(m_properties.levelBonuses[m_properties.levelBonuses.Count - 1].crystalsBonus * Mathf.Pow(m_properties.levelEndlessDelta / 100f + 1, level - m_properties.levelBonuses.Count));
        }
        else
        {
            return m_properties.levelBonuses[level - 1].crystalsBonus;
        }
    }

    public static int GetGoldBonusForLevel(int level)
    {
        // Uses the same formula as GetCrystalsBonusForLevel, applied to the gold bonus.
        if (level >= m_properties.levelBonuses.Count)
        {
            return (int)(m_properties.levelBonuses[m_properties.levelBonuses.Count - 1].goldBonus * Mathf.Pow(m_properties.levelEndlessDelta / 100f + 1, level - m_properties.levelBonuses.Count));
        }
        else
        {
            return m_properties.levelBonuses[level - 1].goldBonus;
        }
    }

    public static int GetManaForEnemyTier(string tierId)
    {
        try
        {
            return m_properties.enemyTiers[tierId].mana;
        }
        catch (System.IndexOutOfRangeException)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                Debug.Log("tier doesn't exists");
            }
        }

        return 0;
    }

    public static int GetScoreForEnemyTier(string tierId)
    {
        try
        {
            return m_properties.enemyTiers[tierId].score;
        }
        catch (System.IndexOutOfRangeException)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                Debug.Log("tier doesn't exists");
            }
        }

        return 0;
    }

    public static int GetGoldForEnemyTier(string tierId)
    {
        try
        {
            return m_properties.enemyTiers[tierId].gold;
        }
        catch (System.IndexOutOfRangeException)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                Debug.Log("tier doesn't exists");
            }
        }

        return 0;
    }

    public static int GetXpForEnemyTier(string tierId)
    {
        try
        {
            return m_properties.enemyTiers[tierId].xp;
        }
        catch (System.IndexOutOfRangeException)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                Debug.Log("tier doesn't exists");
            }
        }

        return 0;
    }

    public static float GetGoldMultiplierForBattle(int battle)
    {
        // Any exception here, such as a battle index past the table, is logged when debugging is
        // enabled and yields a neutral multiplier of 1.0.
        try
        {
            return m_properties.battleBonuses[battle].enemiesGoldMultiplier;
        }
        catch (System.Exception)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                Debug.Log("battle doesn't exists");
            }
        }

        return 1.0f;
    }
}
