/*
 * Holds a promotion's count together with its date, stored as a string.
 */
using UnityEngine;

public class PromotionHistory
{
	public int count;
	public string date;
	
	public PromotionHistory (int count, string date)
	{
		this.count = count;
		this.date = date;
	}
}
