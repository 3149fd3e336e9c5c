using System;
using UnityEngine;

/// <summary>
/// Asks the player to rate the game after the battles listed in GameSettings (game/rateus), through
/// an Android alert. Pressing the alert's button counts as yes and opens the game's store page;
/// dismissing it counts as no. Either answer raises OnReviewUs.
/// </summary>
public static class ReviewManager
{
	private const string STORE_URL = "market://details?id=com.example.game";

	private const string TITLE_ID = "RATEUS_TITLE";
	private const string MESSAGE_ID = "RATEUS_MESSAGE";
	private const string BUTTON_ID = "RATEUS_BUTTON";

	/// <summary>
	/// Starts with no question open.
	/// </summary>
	public static void Init()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= OnAlertButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= OnAlertCancelled;
	}

	/// <summary>
	/// Asks when battle is one of the rate-us battles, and the battle was won unless losses count too.
	/// </summary>
	public static void ShowReviewPrompt(int battle, bool won)
	{
		if (Array.IndexOf(GameSettings.m_rateusBattles, battle) < 0)
		{
			return;
		}
		if (GameSettings.m_rateusWinOnly && !won)
		{
			return;
		}

		EtceteraAndroid.showAlert(StringManager.Instance.GetString(TITLE_ID), StringManager.Instance.GetString(MESSAGE_ID), StringManager.Instance.GetString(BUTTON_ID));
		EtceteraAndroidManager.alertButtonClickedEvent += OnAlertButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent += OnAlertCancelled;
	}

	private static void OnAlertButtonClicked(string button)
	{
		Init();
		EventManager.RaiseOnReviewUs(true);
		Application.OpenURL(STORE_URL);
	}

	private static void OnAlertCancelled()
	{
		Init();
		EventManager.RaiseOnReviewUs(false);
	}
}
