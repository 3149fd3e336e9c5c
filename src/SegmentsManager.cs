/*
 * Sorts the player into segments defined in Player/Segmentation. Each Segment holds thresholds
 * read from XML, and SegmentsManager keeps them by id. It rebuilds PlayerData's segment list and
 * count from the segments the player passes. Awake must run before Init, and Init before
 * CheckPlayerSegment, for the list to hold anything.
 */
using UnityEngine;
using System;
using System.Xml.Linq;
using System.Collections.Generic;

public class Segment {
	private string m_id;

	private int m_minPurchaseCount;
	private float m_minPurchaseTotalSum;
	private int m_minSeniority;
	private float m_minAverageSessionDuration;
	private int m_minTimeSinceLastSession;
	private int m_maxTimeSinceLastSession;
	private string[] m_itemsBoughtIdsAndroid;
	private string[] m_itemsBoughtIdsIOS;

	public Segment(XElement node) {
		FromXml(node);
	}

	public void FromXml(XElement node) {
		m_id = node.GetAttributeString("id");

		m_minPurchaseCount = node.GetAttributeInt("min_purchase_count");
		// Read as an int, then stored as a float.
		m_minPurchaseTotalSum = node.GetAttributeInt("min_purchase_total_sum");
		m_minSeniority = node.GetAttributeInt("min_seniority");
		m_minAverageSessionDuration = node.GetAttributeFloat("min_average_session_time");
		// A range such as "3-7" in days since the last session; CheckSegment treats both ends as
		// inclusive.
		string[] sinceLastSession = node.GetAttributeString("time_from_last_session_range").Split('-');

		m_minTimeSinceLastSession = System.Convert.ToInt32(sinceLastSession[0]);
		m_maxTimeSinceLastSession = System.Convert.ToInt32(sinceLastSession[1]);

		m_itemsBoughtIdsAndroid = node.GetAttributeString("item_bought_ids_android").Split(',');
		m_itemsBoughtIdsIOS = node.GetAttributeString("item_bought_ids_ios").Split(',');
	}

	/// <summary>
	/// The tests run in order, and the first one failed returns false; a player passes only by
	/// meeting every threshold.
	/// </summary>
	public bool CheckSegment() {

		// total number of purchases
		if (PlayerData.m_realMoneyPurchasesCount < m_minPurchaseCount) {
			return false;
		}

		// total sum purchased
		if (PlayerData.m_realMoneyPurchasesAmount < m_minPurchaseTotalSum) {
			return false;
		}

		// seniority
		if (DateTime.Now.Subtract(DateTime.Parse(PlayerData.m_installDate)).Days < m_minSeniority) {
			return false;
		}

		// average duration of session
		if (PlayerData.m_averageSessionDuration < m_minAverageSessionDuration) {
			return false;
		}

		// time since last session
		int lastSessionTime = DateTime.Now.Subtract(DateTime.Parse(PlayerData.m_lastOpeningDate)).Days;
		if (lastSessionTime < m_minTimeSinceLastSession || lastSessionTime > m_maxTimeSinceLastSession) {
			return false;
		}

		string[] itemBought = m_itemsBoughtIdsAndroid;

        return true;
	}

	public string id {
		get { return m_id; }
	}
}

public class SegmentsManager : MonoBehaviour {
	private Dictionary<string, Segment> m_segments;

	public void Awake() {
		m_segments = new Dictionary<string, Segment>();
	}

	public void Init() {
		XDocument doc = FileManager.m_instance.GetFile("Player/Segmentation");
		IEnumerable<XElement> xmlSegments = XMLHelper.GetElements("segments/segment", doc);

		foreach (XElement element in xmlSegments) {
			Segment segment = new Segment(element);
			// Dictionary.Add throws on a repeated segment id.
			m_segments.Add(segment.id, segment);
		}
	}

	public void CheckPlayerSegment() {
		// Cleared first, so segments from an earlier check do not linger.
		PlayerData.m_playerSegment.Clear();
        PlayerData.m_playerSegmentsCount = 0;

		foreach (KeyValuePair<string, Segment> pair in m_segments) {
			if (pair.Value.CheckSegment()) {
				PlayerData.m_playerSegment.Add(pair.Key);
                PlayerData.m_playerSegmentsCount++;
			}
		}
	}
}
