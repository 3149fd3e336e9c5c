using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store screen: upgrades, spells, pickups, crystal packs and offer walls.
/// </summary>
public class ScreenArmory : MenuScreen
{
	public enum Tabs
	{
		ALL
	}

	/// <summary>
	/// Seconds the player has spent in the store this visit.
	/// </summary>
	public float durationInStore;

	/// <summary>
	/// How many items of the tab the player's level has unlocked.
	/// </summary>
	public int CheckUnlockedItems(Tabs tab)
	{
		return 0;
	}

	/// <summary>
	/// How many items of the tab the player can buy now.
	/// </summary>
	public int CheckAvailableItems(Tabs tab)
	{
		return 0;
	}

	public void BuyRealMoneyItem(string androidId)
	{
	}

	/// <summary>
	/// Buys an item picked at random (AI simulation).
	/// </summary>
	public void BuyRandomItem()
	{
	}

	public List<StoreItemVisual> GetRealMoneyItems()
	{
		return null;
	}

	public StoreItemProperties GetRealMoneyItemProperties(string productId)
	{
		return null;
	}
}
