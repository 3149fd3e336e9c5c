/*
 * Wraps the AdBuddiz binding as an ad provider. Start sets both publisher keys and the log level,
 * then starts caching ads, so that ShowAd has an ad to show.
 */
using P31RestKit.TinyJSON;
using UnityEngine;

public class AdBuddizController : BaseAdProvider
{
	public void OnEnable()
	{
	}

	public void OnDisable()
	{
	}

	public void Start()
	{
		AdBuddizBinding.SetAndroidPublisherKey(KEY_ANDROID);
		AdBuddizBinding.SetIOSPublisherKey(KEY_IOS);
		AdBuddizBinding.SetLogLevel(AdBuddizBinding.ABLogLevel.Info);
		AdBuddizBinding.CacheAds();
	}

	public override bool ShowAd()
	{
		base.ShowAd();
		// No ad is shown and false is returned until the cached ad is ready.
		if (AdBuddizBinding.IsReadyToShowAd())
		{
			AdBuddizBinding.ShowAd();
			return true;
		}
		
		return false;
	}

	protected override void FromXML()
	{
		base.FromXML();
	}

	private const string KEY_ANDROID = "YOUR_ADBUDDIZ_ANDROID_PUBLISHER_KEY";

	private const string KEY_IOS = "YOUR_ADBUDDIZ_IOS_PUBLISHER_KEY";
}
