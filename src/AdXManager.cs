/*
 * Listens for completed crystal, gold and coin doubler store purchases while this object is
 * enabled. It hands the price and currency of each successful purchase to TrackTransaction.
 */
using P31RestKit.TinyJSON;
using UnityEngine;

public class AdXManager : MonoBehaviour
{
	private void Start()
	{
		// Logs only when the game's debug flag is set.
		if (GameManager.DEBUG_ENABLED)
		{
			Debug.Log("AdXManager :: Sending initial event");
		}
	}

	private void OnEnable()
	{
		// Each += here has a matching -= in OnDisable. Without it, the static events would keep
		// calling this object after it is disabled or destroyed.
		EventManager.OnStoreCrystalsTransactionComplete += OnStoreCrystalsTransactionComplete;
		EventManager.OnStoreGoldTransactionComplete += OnStoreGoldTransactionComplete;
		EventManager.OnStoreCoinDoublerTransactionComplete += OnStoreCoinDoublerTransactionComplete;
	}

	private void OnDisable()
	{
		EventManager.OnStoreCrystalsTransactionComplete -= OnStoreCrystalsTransactionComplete;
		EventManager.OnStoreGoldTransactionComplete -= OnStoreGoldTransactionComplete;
		EventManager.OnStoreCoinDoublerTransactionComplete -= OnStoreCoinDoublerTransactionComplete;
	}

	private void TrackTransaction(string price, string currencyCode)
	{
	}

	private void OnStoreCrystalsTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source)
	{
		// Failed purchases are ignored. On success the price and currency strings are forwarded
		// unchanged.
		if (success)
		{
			TrackTransaction(price, currency);
		}
	}

	private void OnStoreGoldTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source)
	{
		if (success)
		{
			TrackTransaction(price, currency);
		}
	}

	private void OnStoreCoinDoublerTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source)
	{
		if (success)
		{
			TrackTransaction(price, currency);
		}
	}

	private const string ADX_CLIENT_ID = "YOUR_ADX_CLIENT_ID";
}
