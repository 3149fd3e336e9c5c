/*
 * Adapts the UnityAds plugin as an ad provider. Start registers the callbacks, and ShowAd plays
 * the default zone only when both readiness checks pass. An unskipped video grants the reward
 * parsed from its key.
 */
using System;
using P31RestKit.TinyJSON;

public class ApplifierController : BaseAdProvider
{
	public void OnEnable()
	{
	}

	public void OnDisable()
	{
	}

	public void Start()
	{
		UnityAds.setCampaignsAvailableDelegate(UnityAdsCampaignsAvailable);
		UnityAds.setHideDelegate(UnityAdsHide);
		UnityAds.setShowDelegate(UnityAdsShow);
		UnityAds.setCampaignsFetchFailedDelegate(UnityAdsCampaignsFetchFailed);
		UnityAds.setVideoCompletedDelegate(UnityAdsVideoCompleted);
		UnityAds.setVideoStartedDelegate(UnityAdsVideoStarted);
	}

	public override bool ShowAd()
	{
		base.ShowAd();
		if (UnityAds.canShow() && UnityAds.canShowAds())
		{
			UnityAds.show("defaultVideoAndPictureZone");
			return true;
		}
		
		return false;
	}

	protected override void FromXML()
	{
		base.FromXML();
	}

	public void UnityAdsCampaignsAvailable()
	{
		m_campaignsAvailable = true;
	}

	public void UnityAdsCampaignsFetchFailed()
	{
	}

	public void UnityAdsShow()
	{
	}

	public void UnityAdsHide()
	{
	}

	public void UnityAdsVideoCompleted(string rewardItemKey, bool skipped)
	{
		try
		{
			if (skipped)
			{
				return;
			}

			// Keys take the form type_amount. For example, "gold_50" splits into "gold" and "50",
			// which adds 50 gold.
			string[] parts = rewardItemKey.Split('_');
			string rewardType = parts[0];
			int rewardAmount;

			switch (rewardType)
			{
				case "crystal":
					rewardAmount = int.Parse(parts[1]);
					PlayerData.m_currencyCrystals += rewardAmount;
					break;
				case "gold":
					rewardAmount = int.Parse(parts[1]);
					PlayerData.m_currencyGold += rewardAmount;
					break;
			}

			// Raised for unskipped videos whose key parses, even one with an unknown type that
			// grants nothing. A null key or a missing or non-numeric amount throws first, and the
			// catch swallows it.
			EventManager.RaiseOnAdCompleted(this);
		}
		catch (Exception)
		{
		}
	}

	public void UnityAdsVideoStarted()
	{
	}

	private bool m_campaignsAvailable;
}
