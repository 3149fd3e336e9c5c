using UnityEngine;

public class TrialpayOfferWall : BaseOfferWall 
{
    #region Fields

        private const string VENDOR_ID_IOS = "YOUR_TRIALPAY_VENDOR_ID_IOS";
        private const string VENDOR_ID_ANDROID = "YOUR_TRIALPAY_VENDOR_ID_ANDROID";

        private const bool DEBUG = false;

        private const string VENDOR_ID = "YOUR_TRIALPAY_VENDOR_ID_ANDROID";
        private const string CURRENCY_NAME = "Crystals";
        private const string INTERSTITIAL_NAME = "CrystalsAd";
        
        private ITrialpayIntegration m_trialpay;

        private bool m_previousMusicState;

        private bool m_active = false;

    #endregion Fields

    #region Properties

        public bool active
        {
            get
            {
                return m_active;
            }
        }

        public bool previousMusicState
        {
            get
            {
                return m_previousMusicState;
            }
        }

    #endregion Properties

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

    #region Trialpay

    public override void Init()
    {
        base.Init();

		try
		{
			m_trialpay = TrialpayIntegration.getInstance();
		}
		catch (System.Exception)
		{
			if (GameManager.DEBUG_ENABLED) Debug.Log("Trialpay :: NULL ref");
		}
    	if (m_trialpay != null)	
    	{
            #if !UNITY_EDITOR
       		
    	    m_trialpay.setSid(SystemInfo.deviceUniqueIdentifier);

    		m_trialpay.registerVic(CURRENCY_NAME, VENDOR_ID);

            m_trialpay.registerUnitySendMessage(name, "OnTrialPayMessage");
       		#endif

    		OnTrialPayMessage("balance_update");
    	}
	}

    public override void ShowOfferWall()
    {
        base.ShowOfferWall();
        if (m_trialpay != null)
        {
            m_active = true;
            #if !UNITY_EDITOR
            
            m_trialpay.openOfferwallForTouchpoint(CURRENCY_NAME);
            #endif
        }
    }

    public bool ShowInterstitial()
    {
        #if !UNITY_EDITOR
        if (m_trialpay != null && m_trialpay.isAvailable(INTERSTITIAL_NAME))
        {
            m_trialpay.openForTouchpoint(INTERSTITIAL_NAME);
            return true;
        }
        #endif
        return false;
    }

    public void OnTrialPayMessage(string message)
    {
        int balance = 0;
        switch (message) {
            case "offerwall_close" :
                m_active = false;
                #if !UNITY_EDITOR
                balance = m_trialpay.withdrawBalance(CURRENCY_NAME);
                #endif
                Debug.Log("TrialPay: checking balance = " + balance);
                if (balance > 0)
                {
                    PlayerData.m_currencyCrystals += balance;

                    EventManager.RaiseOnFreeItemReceived("Trialpay", 0, balance);
                }
                break;
            case "balance_update" :
                #if !UNITY_EDITOR
                balance = m_trialpay.withdrawBalance(CURRENCY_NAME);
                #endif
                Debug.Log("TrialPay: checking balance = " + balance);
                if (balance > 0)
                {
                    PlayerData.m_currencyCrystals += balance;

                    EventManager.RaiseOnFreeItemReceived("Trialpay", 0, balance);
                }
                break;
        }
    }
    #endregion Trialpay
}
