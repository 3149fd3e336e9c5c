/*
 * A single promotion built from XML. It reads its type, dates, limits and image, then makes one
 * child GameObject for each listed condition and subscribes Activate to each. When any one
 * condition fires, the promotion goes to the promotions manager as available and every condition
 * is switched off; after that, CheckConditions does nothing. PerformAction later carries out the
 * offer, reward or link and records the use in the player's promotion history. The image is taken
 * from the local cache by file name and data version, or else downloaded once and saved there.
 */
using UnityEngine;
using System;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

public class Promotion : MonoBehaviour {

	#region ENUM / CLASSES

	public enum Type {
		OFFER,
		REWARD,
		LINK
	}

	private enum State {
		INACTIVE,
		READY,
		DONE
	}

	#endregion

	#region Private variables.
	private State m_state;
	private Type m_type;

	private string[] m_segmentId;
	private List<BasePromotionCondition> m_addConditions;

	private string m_id;

	private DateTime m_startDate;
	private DateTime m_endDate;

	private int m_priority;
	private int m_maxPerDay;

	private bool m_multipleUsage;

	private string m_buttonTextID;

	private string m_imageUrl;
	private string m_imageLocalPath;

	private Texture2D m_texture;

	private string m_iosID;
	private string m_androidID;

	private string m_rewardType;
	private int m_rewardAmount;

	private string m_linkUrl;

	#endregion

	#region Public variables.
	#endregion
	
	#region MonoBehaviour functions.

	public void Awake() {
		m_addConditions = new List<BasePromotionCondition>();
	}

	public void Start() {
	}

	public void OnEnable() {
	}

	/// <summary>
	/// Unsubscribes from every condition, so a disabled promotion no longer reacts to them.
	/// </summary>
	public void OnDisable() {
		if (m_addConditions != null && m_addConditions.Count > 0) {
			foreach (BasePromotionCondition trigger in m_addConditions) {
				trigger.OnTriggerFired -= Activate;
			}
		}
	}

	public void Update() {
		switch (m_state) {
			case State.READY:
				break;
			case State.DONE:
				break;
		}
	}

	#endregion
	
	#region Private functions.

	/// <summary>
	/// READY activates each condition, and only those still in INITIAL respond. DONE deactivates
	/// them all and releases their events.
	/// </summary>
	private void SetState(State state) {
		m_state = state;

		switch (m_state) {
			case State.READY:
				foreach (BasePromotionCondition trigger in m_addConditions) {
					trigger.Activate();
				}
				break;
			case State.DONE:
				foreach (BasePromotionCondition trigger in m_addConditions) {
					trigger.Deactivate();
				}
				break;
		}
	}

	/// <summary>
	/// Runs for the first condition to fire. The promotion is passed to the manager when one
	/// exists, and every condition is then switched off.
	/// </summary>
	private void Activate(BasePromotionCondition condition) {

		if (GameManager.instance.m_promotionsManager != null) {
			GameManager.instance.m_promotionsManager.AddPromotion(this);
		}
		
		SetState(State.DONE);
	}
	#endregion
	
	#region Public functions.

	public void Init(XElement node) {
		FromXML(node);
	}

	private void FromXML(XElement xml) {
		m_id = xml.GetAttributeString("id");

		string typeString = xml.GetAttributeString("type");
		// The match is case-sensitive; any other value leaves m_type at its default, OFFER.
		switch (typeString) {
			case "OFFER":
				m_type = Type.OFFER;
				break;
			case "REWARD":
				m_type = Type.REWARD;
				break;
			case "LINK":
				m_type = Type.LINK;
				break;
		}

		// A comma-separated list of segment ids, compared in ContainsSegmentID.
		m_segmentId = xml.GetAttributeString("segment_id").Split(',');

		m_startDate = DateTime.Parse(xml.GetAttributeString("start_date"));
		m_endDate = DateTime.Parse(xml.GetAttributeString("end_date"));

		m_priority = xml.GetAttributeInt("priority");
		m_maxPerDay = xml.GetAttributeInt("max_per_day");

		m_multipleUsage = xml.GetAttributeBool("multiple_usage");

		m_buttonTextID = xml.GetAttributeString("button_text_id");

		m_imageUrl = xml.GetAttributeString("image"); 

		// The cache key is the last path segment: "promos/summer.png" gives "summer.png".
		string[] urlParts = m_imageUrl.Split('/');
		m_imageLocalPath = urlParts[urlParts.Length - 1];

		m_texture = LocalImagesManager.m_instance.GetImage(m_imageLocalPath, PlayerData.m_dataVersion);
		if (m_texture == null) {
			StartCoroutine(LoadImage(m_imageUrl));
		}
		
		// Only the attributes for the chosen type are read; the others stay null or zero.
		switch (m_type) {
			case Type.OFFER:
				m_iosID = xml.GetAttributeString("ios_store_id");
				m_androidID = xml.GetAttributeString("android_store_id");
				break;
			case Type.REWARD:
				m_rewardType = xml.GetAttributeString("item_type");
				m_rewardAmount = xml.GetAttributeInt("item_amount");
				break;
			case Type.LINK:
				m_linkUrl = xml.GetAttributeString("link");
				break;
		}

		IEnumerable<XElement> conditions = XMLHelper.GetElements("conditions/condition", xml);
        foreach (XElement conditionXml in conditions)
        {
            string type = conditionXml.GetAttributeString("type");
            // The object is named by the lowercased type plus the id: type "Below_Balance" with id
            // "2" gives "below_balance2".
            GameObject go = new GameObject(string.Format("{0}{1}", type.ToLower(), conditionXml.GetAttributeString("id")));
            switch (type.ToLower()) 
            {
                case "min_session_count":
                	go.AddComponent<MinSessionCountPromotionCondition>();
                    break;
                case "session_count_range":
                	go.AddComponent<SessionCountRangePromotionCondition>();
                    break;
                case "below_balance":
                    go.AddComponent<BelowBalancePromotionCondition>();
                	break;
                case "above_balance":
                    go.AddComponent<AboveBalancePromotionCondition>();
                	break;
                case "balance_range":
                    go.AddComponent<BalanceRangePromotionCondition>();
                	break;
                case "player_level_range":
                    go.AddComponent<PlayerLevelRangePromotionCondition>();
                	break;
                 case "time_from_promotion":
                    go.AddComponent<TimeFromOtherPromotionCondition>();
                	break;
                default:
                    // A condition type this version does not know is left out; the promotion
                    // holds by its other conditions.
                    Destroy(go);
                    continue;
            }
            go.transform.parent = this.transform; 
            var condition = go.GetComponent<BasePromotionCondition>();
            // The handler is subscribed before Init. Reset puts the condition in INITIAL so that
            // the later SetState(READY) can activate it.
            condition.OnTriggerFired += Activate;
            condition.Reset();
            condition.Init(conditionXml);
            m_addConditions.Add(condition);
        }
        // The conditions are made ready before the first check, so a condition that fires here
        // leaves the promotion DONE.
		SetState(State.READY);
        CheckConditions();
	}

	public void CheckConditions() {
        // Stops at the first condition that reports true. That condition has already raised its
        // event, so the rest need no check.
        if (m_state != State.DONE)
		{
			foreach (BasePromotionCondition condition in m_addConditions)
			{
				if (condition.CheckCondition()) {
					break;
				}
			}
		}
    }

	private IEnumerator LoadImage(string url) {
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null) {
			if (GameManager.DEBUG_ENABLED) Debug.Log("Promotion: Error downloading image " + www.error);
		}
		else {
			// LoadImageIntoTexture replaces the size given here with the downloaded image's own
			// size.
			m_texture = new Texture2D(1366, 768);
			www.LoadImageIntoTexture(m_texture); 
			// Saved under the same name and data version that FromXML looks up, so later loads
			// skip the download.
			LocalImagesManager.m_instance.SaveImage(m_texture, m_imageLocalPath, PlayerData.m_dataVersion);
		}
		www.Dispose();
	}

	public void PerformAction() {
		switch (m_type) {
			case Type.OFFER:
				MenuManager.instance.SetScreen("ScreenArmory");
				(MenuManager.instance.GetScreen("ScreenArmory") as ScreenArmory).BuyRealMoneyItem(m_androidID);
				break;
			case Type.REWARD:
				// Only the exact strings CRYSTALS and GOLD add currency; any other item_type
				// grants nothing.
				if (m_rewardType == "CRYSTALS")
				{
					PlayerData.m_currencyCrystals += m_rewardAmount;
				}
				else if (m_rewardType == "GOLD")
				{
					PlayerData.m_currencyGold += m_rewardAmount;
				}
				break;
			case Type.LINK:
				Application.OpenURL(m_linkUrl);
				break;
		}

		// The history counts the uses of the day it holds.
		PromotionHistory history;
		// The stored date is parsed back and compared by calendar day only.
		if (PlayerData.m_promotionsHistory.TryGetValue(m_id, out history) && DateTime.Parse(history.date).Date == DateTime.Now.Date) {
			history.count++;
		}
		else {
			// A first use, or a use on a new day, starts the count at 1 under today's date.
			PlayerData.m_promotionsHistory[m_id] = new PromotionHistory(1, DateTime.Now.ToString("yyyy-MM-d"));
		}
	}

	/// <summary>
	/// True when any of this promotion's segment ids is among the player's segments; an empty
	/// player list gives false.
	/// </summary>
	public bool ContainsSegmentID() {
		foreach (string id in m_segmentId) {
			if (PlayerData.m_playerSegment.Contains(id)) {
				return true;
			}
		}
		return false;
	}

	#endregion
	
	#region Properties.

	public int priority {
		get { return m_priority; }
	}

	public string id {
		get { return m_id; }
	}

	public int maxPerDay {
		get { return m_maxPerDay; }
	}

	public bool multipleUsage {
		get { return m_multipleUsage; }
	}

	public string buttonTextID {
		get { return m_buttonTextID; }
	}

	public DateTime endDate {
		get { return m_endDate; }
	}

	public DateTime startDate {
		get { return m_startDate; }
	}

	public Texture2D imageTexture {
		get { return m_texture; }
	}

	#endregion
}
