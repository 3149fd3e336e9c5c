/*
 * Caches enemy and wave properties loaded from XML files, keyed by the filename they were loaded
 * from, and hands other config files to the experience, gold multiplier and score managers. The
 * enemy and wave Load methods read a file only on the first request for that name, so a changed
 * file is read again only after ClearProperties. The static constructor subscribes to the player
 * stat upgrade event, so a luck upgrade rewrites the cached wave probabilities. That step needs
 * the permanent upgrades file and the enemies of each wave to be loaded first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public static class PropertiesManager
{
    private static Dictionary<string, EnemyProperties> enemy = new Dictionary<string, EnemyProperties>();
    private static Dictionary<string, WaveProperties> wave = new Dictionary<string, WaveProperties>();

    public static readonly PermanentUpgradesProperties m_permanent = new PermanentUpgradesProperties();

    static PropertiesManager()
    {
        EventManager.OnPlayerStatUpgradeSuccess += OnPlayerStatUpgradeSuccess;
    }

    /// <summary>
    /// Throws for an id that has not been loaded, unlike GetWaveProperties, which logs and returns
    /// null.
    /// </summary>
    public static EnemyProperties GetEnemyProperties(string enemyID)
    {
        return enemy[enemyID];
    }

    public static WaveProperties GetWaveProperties(string waveID)
    {
        try
        {
            return wave[waveID];
        }
        catch (Exception e)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                Debug.Log(e);
            }
        }

        return null;
    }

    public static void LoadEnemyProperties(string filename)
    {
        EnemyProperties value;
        if (!enemy.TryGetValue(filename, out value))
        {
            enemy[filename] = new EnemyProperties();

            enemy[filename].FromXML(FileManager.m_instance.GetFile("Enemies/" + filename));
        }
    }

    public static void LoadWaveProperties(string filename)
    {
        WaveProperties value;
        if (!wave.TryGetValue(filename, out value))
        {
            wave[filename] = new WaveProperties();

            wave[filename].FromXML(FileManager.m_instance.GetFile(filename));
        }
    }

    public static void ApplyLuckToWaves()
    {
        foreach (var wavePair in wave)
        {
            foreach (var enemyInstance in wavePair.Value.m_enemies)
            {
                if (GetEnemyProperties(enemyInstance.m_enemyID).m_has_pickup)
                {
                    float wave_luck = wavePair.Value.m_probability;
                    int player_luck = PlayerData.m_luckLevel;
                    wave_luck -= m_permanent.GetProperty("luck").GetModifier(player_luck - 1);
                    // Each wave holding at least one enemy with a pickup gets its probability set
                    // to the luck modifier at the player's current luck level; waves without such
                    // enemies keep their value.
                    wavePair.Value.m_probability = m_permanent.GetProperty("luck").GetModifier(PlayerData.m_luckLevel);
                }
            }            
        }
    }

    public static void LoadPermanentUpgradesProperties(string fileName)
    {
        m_permanent.FromXml(FileManager.m_instance.GetFile(fileName).Root);
    }

    public static void LoadExperienceProperties(string fileName)
    {
        XDocument doc = FileManager.m_instance.GetFile(fileName);
        ExperienceManager.Init(doc);
    }

    public static void LoadGoldMultiplierProperties(string fileName)
    {
        XDocument doc = FileManager.m_instance.GetFile(fileName);
        GoldMultiplierManager.Init(doc);
    }

    public static void LoadScoresProperties(string fileName)
    {
        XDocument doc = FileManager.m_instance.GetFile(fileName);
        ScoreManager.Init(doc);
    }

    public static void ClearProperties()
    {
        // Only the enemy and wave caches are cleared; m_permanent keeps its loaded data.
        enemy.Clear();
        wave.Clear();
    }

    private static void OnPlayerStatUpgradeSuccess(UpgradeStat type)
    {
        if (type == UpgradeStat.LUCK)
        {
            ApplyLuckToWaves();
        }
    }
}
