/*
 * Schedules Android local notifications from the GameSettings.NOTIFICATIONS table and records each
 * returned id in PlayerData so a later setup can cancel them. SetupNotifications cancels every
 * recorded id, then schedules one lightning reminder and ten repeating day reminders. An exception
 * at any step stops the remaining steps and is only logged when debugging. Each property holds an
 * allowed hour window, and AdjustTime moves a time forward in whole hours until its hour falls
 * inside that window.
 */
using System;
using UnityEngine;
public class LocalNotificationProperty
{
	public string name;
	public bool repeat;
	public int delay;
	public int[] showTime;
	
	public LocalNotificationProperty(string name, bool repeat = false, int delay = 0, string strShowTime = "8-22")
	{
		this.name = name;
		this.repeat = repeat;
		this.delay = delay;
		this.showTime = new int[2];
		// strShowTime must be "start-end" in whole hours, so "8-22" gives showTime {8, 22}; a
		// string without '-' fails at the second index, and a non-number fails to convert.
		this.showTime[0] = Convert.ToInt32(strShowTime.Split('-')[0]);
		this.showTime[1] = Convert.ToInt32(strShowTime.Split('-')[1]);
	}
}

public class LocalNotificationsController
{
	const int REPEATING_TIMES = 10;
	
	public LocalNotificationsController()
	{
		
	}
	
	public static void SetupNotifications()
	{
		try
		{
			// Cancelling first empties the stored id list, so each setup starts from an empty list
			// instead of appending to the ids of the previous run.
			UnsubcribeFromNotifications();
			SubcribeToLightning();
			SubcribeToDays();
		}
		catch(Exception e)
		{
			if(GameManager.DEBUG_ENABLED)
			{
				Debug.Log("Error setting local notifications" + e);
			}
		}
	}
	
	public static void SubcribeToLightning()
	{
		DateTime notifyDate = AdjustTime("lightning", CalculateLightningNotificationDate());
		
		// Seconds until the adjusted time; the cast drops any fractional second.
		TimeSpan timeDifference = notifyDate.Subtract(DateTime.Now);
		long seconds = (long)timeDifference.TotalSeconds;
		
		int id = EtceteraAndroid.scheduleNotification(seconds, StringManager.Instance.GetString("LIGHTNING_NOTIFICATION_TITLE"), 
															StringManager.Instance.GetString("LIGHTNING_NOTIFICATION_DESCRIPTION"), 
															StringManager.Instance.GetString("LIGHTNING_NOTIFICATION_TITLE"), 
															string.Empty);
		PlayerData.m_localNotificationsIds.Add(id);
		PlayerData.m_localNotificationsCount ++;
		
		if(GameManager.DEBUG_ENABLED)
		{
			Debug.Log(string.Format("NotificationController :: Notification={0} :: Delay={1}", 
									"lightning", 
									seconds / 60));
		}
	}
	
	private static DateTime CalculateLightningNotificationDate()
	{
		WeaponLightning lightning = GameObject.FindObjectOfType(typeof(WeaponLightning)) as WeaponLightning;
		
		// Missing ammo is base minus current, and the minutes to refill are that times
		// m_recharge_duration / 100; for example, 40 missing with a duration of 30 gives 12
		// minutes.
		float curr_ammo = lightning.m_base_ammo - PlayerData.m_lightningAmmo;
		DateTime notifyDate = DateTime.Now.AddMinutes(curr_ammo*lightning.m_recharge_duration/100f);
		// A delay of -1 skips the recharge calculation and aims for one minute from now, though
		// the caller still applies the hour window.
		if (GameSettings.NOTIFICATIONS["lightning"].delay == -1)
		{
			return DateTime.Now.AddMinutes(1);
		}
		// Whole hours to recharge, days included.
		int hours_to_recharge = (int)notifyDate.Subtract(DateTime.Now).TotalHours;
		// Truncated hours are compared with the minimum delay: with a delay of 4, a recharge due
		// in 3.9 hours counts as 3 and is pushed to now plus 4 hours.
		if(hours_to_recharge < GameSettings.NOTIFICATIONS["lightning"].delay)
		{
			//lightning will be recharged in less then delay hours
			//so set delay
			return DateTime.Now.AddHours(GameSettings.NOTIFICATIONS["lightning"].delay);
		}
		return notifyDate;
	}
	
	public static void SubcribeToDays()
	{
		int delay = GameSettings.NOTIFICATIONS["days"].delay;
		long repeatingInterval = 0;
		
		// A delay of -1 gives a 60-second interval, so the ten reminders fire one minute apart.
		if (GameSettings.NOTIFICATIONS["days"].delay == -1)
		{
			repeatingInterval = 60;
		}
		else
		{
			// Otherwise the interval runs from now to delay hours ahead, moved into the window; at
			// 20:00 with a delay of 24 and window 8-22, hour 20 already fits, giving 86400
			// seconds.
			repeatingInterval = (long)AdjustTime("days", DateTime.Now.AddHours(delay)).Subtract(DateTime.Now).TotalSeconds;
		}
		
		for (int i = 0; i < REPEATING_TIMES; i++)
		{
			// Reminder i is scheduled (i + 1) intervals ahead, so only the first one was moved
			// into the window; later ones keep the same spacing without another check.
			int id = EtceteraAndroid.scheduleNotification((i + 1) * repeatingInterval, 
															StringManager.Instance.GetString("DAYS_NOTIFICATION_TITLE"), 
															StringManager.Instance.GetString("DAYS_NOTIFICATION_DESCRIPTION"), 
															StringManager.Instance.GetString("DAYS_NOTIFICATION_TITLE"), 
															string.Empty);
			PlayerData.m_localNotificationsIds.Add(id);
			PlayerData.m_localNotificationsCount ++;
			
			if(GameManager.DEBUG_ENABLED)
			{
				Debug.Log(string.Format("NotificationController :: Notification={0} :: RepeatingIntervalMinutes={1}", 
													"days", 
													((i + 1) * repeatingInterval) / 60));
			}
		}
	}
	
	public static void UnsubcribeFromNotifications()
	{
		if(GameManager.DEBUG_ENABLED)
		{
			Debug.Log("NotificationsController :: Removing all notification");
		}
		
	   	// The count is reset together with the list, because the subscribe methods add one id and
	   	// increment the count in pairs.
	   	foreach (int notificationId in PlayerData.m_localNotificationsIds)
		{
	        EtceteraAndroid.cancelNotification(notificationId);
		}
		PlayerData.m_localNotificationsIds.Clear();
		PlayerData.m_localNotificationsCount = 0;
	}
	
	public static DateTime AdjustTime(string name, DateTime selectedTime)
	{
		DateTime notifyDate = selectedTime;
		try
		{
			// At most 24 one-hour steps cover every hour of the day, and both window ends are
			// inclusive; with window 8-22, a time at 23:30 takes 9 steps to 08:30 the next day.
			for (int i = 0; i < 24 && (notifyDate.TimeOfDay.Hours < GameSettings.NOTIFICATIONS[name].showTime[0]
				|| notifyDate.TimeOfDay.Hours > GameSettings.NOTIFICATIONS[name].showTime[1]); i++)
			{
				notifyDate = notifyDate.AddHours(1);
			}
		}
		catch (Exception e)
		{
			if(GameManager.DEBUG_ENABLED)
			{
				Debug.Log("Error setting local notifications time " + e);
			}
			// Any exception, such as a failed lookup of name, returns the unadjusted time.
			return selectedTime;
		}
		return notifyDate;
	}
}
