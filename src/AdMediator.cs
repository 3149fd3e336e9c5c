/*
 * Shows interstitial ads from several ad providers when certain menu screens open, using rules
 * read from an XML file. Awake collects every BaseAdProvider in the scene, and Start then builds
 * one AdPlacement per placement type, linking each configured network name to those providers.
 * OnUIMenuShown maps each shown screen to a placement, and ShowAd applies the enabled flag,
 * session count, purchase and frequency checks. When all checks pass, ShowAd picks one provider at
 * random, weighted by its percentage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Pairs a provider with its weight; weights are relative, because ShowAd draws from their sum
/// rather than from 100.
/// </summary>
public class AdPlacementProvider
{
    public int percentage;
    public BaseAdProvider provider;

    public AdPlacementProvider(BaseAdProvider provider, int percentage)
    {
        this.provider = provider;
        this.percentage = percentage;
    }
}

public class AdPlacement
{
    public int minSessions;
    public bool paying;
    public int frequency;

    /// <summary>
    /// Counts the eligible calls skipped since the last ad; ShowAd resets it to zero when an ad is
    /// attempted.
    /// </summary>
    public int iteration;

    public List<AdPlacementProvider> providers;

    public AdPlacement( int minSessions, bool paying, int frequency, List<AdPlacementProvider> providers)
    {
        this.minSessions = minSessions;
        this.paying = paying;
        this.frequency = frequency;
        this.iteration = 0;
        this.providers = providers;
    }
}

public class AdMediator : MonoBehaviour
{
    public enum PlacementType
    {
        MAIN_MENU_APP_START,
        MAIN_MENU,
        ARMORY_AFTER_LOOSE,
        APP_EXIT,
        MAP,
    }

    private bool m_enabled;

    private BaseAdProvider[] m_providers;
    private Dictionary<PlacementType, AdPlacement> m_adPlacements;

    private bool m_mainMenuShown;

    private BattleManager m_battleManager;

    /// <summary>
    /// Keeps the armory-after-loss ad to one showing per game; entering ScreenGame clears it.
    /// </summary>
    private bool m_alreadyShown = false;

    private string PATH = "Game/Ads";

    /// <summary>
    /// Runs before Start, so FromXML can match network names against the providers found here.
    /// </summary>
    public void Awake()
    {
        m_providers = FindObjectsOfType<BaseAdProvider>();
    }

    public void Start()
    {
        FromXML();
    }

    public void OnEnable()
    {
        EventManager.OnUIMenuShown += OnUIMenuShown;
    }

    public void OnDisable()
    {
        EventManager.OnUIMenuShown -= OnUIMenuShown;
    }

    public void FromXML()
    {
        XDocument doc = FileManager.m_instance.GetFile(PATH);
        XElement rootElement = XMLHelper.GetElement("Ads", doc);

        // A missing attribute leaves ads disabled, but placements are still loaded.
        m_enabled = XMLHelper.GetAttributeBool(rootElement, "enabled", false);

        m_adPlacements = new Dictionary<PlacementType, AdPlacement>();

        IEnumerable<XElement> placements = XMLHelper.GetElements("Ads/Event", doc);
        foreach (XElement placement in placements)
        {
            string placeName = XMLHelper.GetAttributeString(placement, "id", string.Empty);
            int minSessions = XMLHelper.GetAttributeInt(placement, "min_sessions", 0);
            bool paying = XMLHelper.GetAttributeBool(placement, "paying" , false);
            int frequency = XMLHelper.GetAttributeInt(placement, "frequency", 0);
            
            // An id that matches no case falls back to APP_EXIT.
            PlacementType place = PlacementType.APP_EXIT;
            switch (placeName.ToLower())
            {
                case "mainmenuonapplicationstart": { place = PlacementType.MAIN_MENU_APP_START; break;}
                case "mainmenu": { place = PlacementType.MAIN_MENU; break;}
                case "armoryafterlose": { place = PlacementType.ARMORY_AFTER_LOOSE; break;}
                case "appexit": { place = PlacementType.APP_EXIT; break;}
                case "map": { place = PlacementType.MAP; break;}
            }

            IEnumerable<XElement> s_providers = XMLHelper.GetElements("AdNetwork", placement);

            List<AdPlacementProvider> providers = new List<AdPlacementProvider>();
            foreach (XElement provider in s_providers)
            {
                string providerName = XMLHelper.GetAttributeString(provider, "name", string.Empty);
                int percentage = XMLHelper.GetAttributeInt(provider, "percentage", 0);

                // Every scene provider whose m_id matches is added, so a name matching two
                // providers adds both with the same weight.
                foreach (BaseAdProvider p in m_providers)
                {
                    if (p.m_id == providerName)
                    {
                        providers.Add(new AdPlacementProvider(p, percentage));
                    }
                }
            }

            // Dictionary.Add throws if two Event elements resolve to the same type, for example
            // "appexit" and an unknown id. Each type that OnUIMenuShown uses needs an entry, or
            // its indexer throws.
            m_adPlacements.Add(place, new AdPlacement(minSessions, paying, frequency, providers));
        }
    }

    private void OnUIMenuShown(MenuScreen screen)
    {
        if(m_battleManager == null)
        {
            // Found lazily, because the battle scene may not exist when this component starts.
            m_battleManager = FindObjectOfType(typeof(BattleManager)) as BattleManager;
        }

        switch (screen.name)
        {
            case "ScreenGame": 
                { m_alreadyShown = false;  break; }
            case "ScreenMainMenu":
                {
                    // Only the first main menu of the session uses the app-start placement; later
                    // ones use MAIN_MENU.
                    if (!m_mainMenuShown)
                    {
                        m_mainMenuShown = true;
                        ShowAd (m_adPlacements [PlacementType.MAIN_MENU_APP_START]);
                        
                    }
                    else
                        ShowAd (m_adPlacements [PlacementType.MAIN_MENU]);
                    
                    break;
                }
            case "ScreenArmory":
                {
                    if(m_battleManager != null && m_battleManager.m_isLost && !m_alreadyShown)
                    {
                        m_alreadyShown = true;
                        ShowAd(m_adPlacements[PlacementType.ARMORY_AFTER_LOOSE]);
                    }
                    break;
                }
            case "ScreenMap":
                {
                    ShowAd(m_adPlacements[PlacementType.MAP]);
                    break;
                }
            case "ScreenQuitApplication":
                {
                    ShowAd (m_adPlacements [PlacementType.APP_EXIT]);
                    break;
                }
        }
    }

    private void ShowAd(AdPlacement placement)
    {
        if(m_enabled)
        {
            // Any paying placement skips the purchase check, while any other placement shows only
            // to players with no real-money purchases.
            if (PlayerData.m_currentSession >= placement.minSessions)
            {
                if (placement.paying
                        || PlayerData.m_realMoneyPurchasesCount <= 0)
                {
                    // With frequency 2, the first two eligible calls raise iteration to 1 and then
                    // 2, and the third call shows an ad. An ad therefore appears on every
                    // (frequency+1)th eligible call, and frequency 0 shows on every call.
                    if (placement.iteration >= placement.frequency)
                    {
                        placement.iteration = 0;

                        Dictionary<int, BaseAdProvider> list = new Dictionary<int, BaseAdProvider>();
                        
                        // Keys are running totals. Because only positive weights are added, each
                        // key is larger than the one before and never repeats.
                        int sum = 0;
                        foreach (AdPlacementProvider p in placement.providers)
                        {
                            if (p.percentage > 0)
                            {
                                sum += p.percentage;
                                list.Add(sum, p.provider);
                            }
                        }

                        if (list.Count > 0)
                        {
                            // The draw lies in [0, sum). With weights 30, 0 and 70, the keys are
                            // 30 and 100, so r = 45 fails 45 < 30 and picks the second key's
                            // provider.
                            int r = UnityEngine.Random.Range(0, sum);

                            foreach (KeyValuePair<int, BaseAdProvider> e in list)
                            {
                                if (r < e.Key)
                                {
                                    e.Value.ShowAd();
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        placement.iteration++;
                    }
                }
            }
        }
    }
}
