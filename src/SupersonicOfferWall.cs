using System;
using System.Collections.Generic;
using UnityEngine;


public class SupersonicOfferWall : BaseOfferWall
{
    private const string APPLICATION_KEY_IOS = "YOUR_SUPERSONIC_IOS_APP_KEY";
    private const string APPLICATION_KEY_ANDROID = "YOUR_SUPERSONIC_ANDROID_APP_KEY";

    private const bool DEBUG = true;

    #region Events

    private void OnEnable()
    {
        SupersonicManager.noMoreOffersEvent += noMoreOffersEvent;
        SupersonicManager.onAdFinishedEvent += onAdFinishedEvent;
        SupersonicManager.onInitFailEvent += onInitFailEvent;
        SupersonicManager.onInitSuccessEvent += onInitSuccessEvent;
    }

    private void OnDisable()
    {
        SupersonicManager.noMoreOffersEvent -= noMoreOffersEvent;
        SupersonicManager.onAdFinishedEvent -= onAdFinishedEvent;
        SupersonicManager.onInitFailEvent -= onInitFailEvent;
        SupersonicManager.onInitSuccessEvent -= onInitSuccessEvent;
    }

    #endregion Events

    #region Lifecycle

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        Init();
    }

    #endregion Lifecycle

    #region Supersonic integration

    public override void Init()
    {
        base.Init();

        #if !UNITY_EDITOR

        Dictionary<string, object> ext_params = new Dictionary<string, object>();
        ext_params.Add("demoCampaigns", 1); //1 for on, 0 for off

        Supersonic.initOfferWall(APPLICATION_KEY_ANDROID, SystemInfo.deviceUniqueIdentifier, ext_params);
        #endif
    }

    public override void ShowOfferWall()
    {
        if (m_availableCampaigns > 0)
        {
            #if !UNITY_EDITOR
            Supersonic.showOfferWall();
            #endif
        }
    }

    private void noMoreOffersEvent()
    {
        if (GameManager.DEBUG_ENABLED) Debug.Log("noMoreOffersEvent");

        m_availableCampaigns = 0;
    }

    private void onAdFinishedEvent(Dictionary<string, object> dict)
    {
        if (GameManager.DEBUG_ENABLED)
        {
            Debug.Log("onAdFinishedEvent");
            dict.LogDictionary();
        }

        int reward = Convert.ToInt32(dict["credits"]);

        PlayerData.m_currencyGold += reward;

        EventManager.RaiseOnFreeItemReceived("Supersonic", reward, 0);
    }

    private void onInitFailEvent(Dictionary<string, object> dict)
    {
        if (GameManager.DEBUG_ENABLED)
        {
            Debug.Log("onInitFailEvent");
            dict.LogDictionary();
        }

        m_availableCampaigns = 0;
    }

    private void onInitSuccessEvent(Dictionary<string, object> dict)
    {
        if (GameManager.DEBUG_ENABLED)
        {
            Debug.Log("onInitSuccessEvent");
    
            if (dict != null)
            {
                Debug.Log("SuperSonic available ads = " + Convert.ToInt16(dict["availableAds"]));
                dict.LogDictionary();
            }
            else
            {
                Debug.Log("SuperSonic dict = NULL");
            }
        }

        if (dict != null)
        {
            m_availableCampaigns = Convert.ToInt16(dict["availableAds"]);
        }
        else
        {
            m_availableCampaigns = 0;
        }
    }

    #endregion Supersonic integration
}
