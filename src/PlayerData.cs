/// <summary>
/// Keeps the player profile in static fields and moves it between memory and one binary file under
/// Application.persistentDataPath. Load reads a format number first and picks one of two readers by
/// it, filling in defaults for whatever older files lack. When no file exists, Load calls
/// CreateDefault instead, which resets the fields and writes a fresh file. Save writes the stored
/// fields in the order the newest reader expects, so reader and writer must change together.
/// DoTransaction and AddOnceShownWave change fields and sometimes save at once, while LoadFromXML
/// and SaveToXML act only when GameManager.DEBUG_ENABLED is set.
/// </summary>
public static class PlayerData
{
	/// <summary>
	/// Fixed length of m_battlesHistory. Save writes this count and then every entry, and Load pads
	/// or cuts stored lists to it.
	/// </summary>
	public const int BATTLES_SIZE = 100;

	public static string m_userID;
	public static string m_facebookEmail;
	public static string m_facebookFirstName;
	public static string m_facebookLastName;
	public static string m_facebookID;
	public static bool m_receivedFacebookBonus;
	public static string m_twitterUsername;
	public static bool m_receivedTwitterBonus;
	public static int m_playerLevel;
	public static int m_playerTotalXp;
	public static int m_totalScore;
	public static int score_killstreak;
	public static int m_mostDayReached;
	public static bool sound;
	public static bool music;
	public static bool m_showStory;
	public static int m_currencyCrystals;
	public static int m_currencyGold;
	/// <summary>
	/// Stored in the file as a decimal and turned back into a float on load.
	/// </summary>
	public static float m_lightningAmmo = 0;
	/// <summary>
	/// Ids already marked by AddOnceShownWave. Load replaces the set with a new one rather than
	/// adding to it.
	/// </summary>
	public static System.Collections.Generic.HashSet<int> m_showOnceWaves = new System.Collections.Generic.HashSet<int> ();
	public static bool m_iceUnlocked;
	public static bool m_fireUnlocked;
	public static bool m_earthUnlocked;

	/// <summary>
	/// ResetPermanentUpgrades sets this to 1, so a fresh profile does not start at the initializer
	/// value.
	/// </summary>
	public static int m_selectedElemental = 0;
	public static int m_iceSlowDurationLevel;
	public static int m_iceFreezeChanceLevel;
	public static int m_earthNumOfBouldersLevel;
	public static int m_earthDurationLevel;
	public static int m_fireTrapDurationLevel;
	public static int m_fireBurnDurationLevel;
	public static int m_manaSizeLevel;
	public static int m_manaRechargeLevel;
	public static int m_luckLevel;
	public static int m_scavengeLevel;
	public static int m_pickupHealthLevel;
	public static int m_pickupShieldLevel;
	public static int m_pickupGoldLevel;
	public static int m_pickupManaLevel;
	public static int m_ballistaArrowSpeedLevel;
	public static int m_ballistaArrowRadiusLevel;
	public static int m_ballistaCriticalLevel;
	public static int m_ballistaRateOfFireLevel;
	public static int m_wallHealthLevel;
	public static int m_currentBattle;
	public static int m_totalBattles;
	public static int m_currentSession;
	public static float m_averageSessionDuration;
	/// <summary>
	/// Filled from the count read by Load. Save writes m_promotionsHistory.Count instead, so this
	/// value is not what reaches the file.
	/// </summary>
	public static int m_promotionsHistorySize;
	/// <summary>
	/// Save writes this count ahead of the m_playerSegment strings, so it must equal the list
	/// length or Load reads the wrong number of strings.
	/// </summary>
	public static int m_playerSegmentsCount;
	/// <summary>
	/// Written by Save ahead of m_localNotificationsIds and must equal that list's length, for the
	/// same reason as m_playerSegmentsCount.
	/// </summary>
	public static int m_localNotificationsCount;
	public static string m_installDate;
	public static string m_installVersion;
	public static string m_lastOpeningDate;
	public static int m_realMoneyPurchasesCount;
	public static float m_realMoneyPurchasesAmount;
	public static string m_dataVersion;
	
	/// <summary>
	/// Holds the text of the exception that made Load fail. DebugDump reports it, and a later
	/// successful load does not clear it.
	/// </summary>
	public static string m_exception = string.Empty;
	/// <summary>
	/// Joined straight onto persistentDataPath, so the leading slash is what separates folder and
	/// file name. Save uses the same path with ".tmp" added.
	/// </summary>
	private static string data_filename = "/user.bin";
	/// <summary>
	/// Written as the first int of every save. Load compares the stored number against 2 through 8
	/// to decide which blocks the file holds.
	/// </summary>
	private const int FORMAT_VERSION = 8;
	/// <summary>
	/// Load sets this to false as soon as a profile file exists, before reading it, so a file that
	/// fails to parse still clears it. ResetPersistent sets it back to true.
	/// </summary>
	public static bool m_firstOpening = true;
	public static bool m_coinDoublerEnabled = true;
	/// <summary>
	/// Only Load and ReadOldProfile change this, and they only ever set it to false when a stored
	/// birth date fails the check. It is never written to the file.
	/// </summary>
	public static bool m_socialNetworksEnabled = true;
	public static string m_birthDate;
	public static string m_language = "English";
	/// <summary>
	/// Number of battle entries the loaded file held. Load uses it to resize the list and to decide
	/// whether to advance m_currentBattle.
	/// </summary>
	public static int m_savedBattlesSize;
	public static System.Collections.Generic.List<BattleHistory> m_battlesHistory = new System.Collections.Generic.List<BattleHistory> (BATTLES_SIZE);
	public static System.Collections.Generic.Dictionary<string, PromotionHistory> m_promotionsHistory = new System.Collections.Generic.Dictionary<string, PromotionHistory> (50);
	public static System.Collections.Generic.List<string> m_playerSegment = new System.Collections.Generic.List<string> ();
	public static System.Collections.Generic.List<int> m_localNotificationsIds = new System.Collections.Generic.List<int> ();
	public static AchievementTracker m_achievements = new AchievementTracker ();

	public static bool m_notificationsEnabled = true;
	public static bool m_receivedGoogleBonus = false;
	public static string m_lastScratchCardDate;
	public static int m_bonusDays;
	public static bool m_secondOpening = false;
	public static int m_currentLives;
	public static string m_lastRechargeDate;

	/// <summary>
	/// Returns false only when reading an existing file throws. A missing file creates and saves a
	/// default profile and still returns true. Lists and the promotions dictionary are appended to,
	/// not cleared, before reading.
	/// </summary>
	public static bool Load ()
	{
		// The language comes from the device on every load and is never read from or written to
		// the file.
		ApplyLanguage ();

		string filepath = UnityEngine.Application.persistentDataPath + data_filename;
		System.IO.FileStream fp = null;
		System.IO.BinaryReader reader = null;

		if (System.IO.File.Exists (filepath))
		{
			try
			{
				// Cleared before anything is read, so even a damaged file marks the profile as
				// opened before.
				m_firstOpening = false;

				if (GameManager.DEBUG_ENABLED)
				{
					EventManager.RaiseOnDebugLog ("Trying to load profile at - " + filepath);
				}

				fp = System.IO.File.Open (filepath, System.IO.FileMode.Open);
				reader = new System.IO.BinaryReader (fp);

				int formatVersion = reader.ReadInt32 ();

				// Files at format 3 or above share this reader, including any number above
				// FORMAT_VERSION, which is read as the newest layout. Formats 2 and below go to
				// ReadOldProfile.
				if (formatVersion > 2)
				{
					m_totalScore = reader.ReadInt32 ();
					score_killstreak = reader.ReadInt32 ();
					m_mostDayReached = reader.ReadInt32 ();
					m_currencyGold = reader.ReadInt32 ();
					m_currencyCrystals = reader.ReadInt32 ();
					// The file stores a decimal here, so this read must stay ReadDecimal to keep
					// the following fields aligned.
					m_lightningAmmo = (float)reader.ReadDecimal ();
					sound = reader.ReadBoolean ();
					music = reader.ReadBoolean ();
					m_showStory = reader.ReadBoolean ();
					int viewedNarratives = reader.ReadInt32 ();

					// A new set replaces the old one, so ids from a previous load or reset do not
					// carry over.
					m_showOnceWaves = new System.Collections.Generic.HashSet<int> ();
					for (int i = 0; i < viewedNarratives; ++i)
					{
						m_showOnceWaves.Add (reader.ReadInt32 ());
					}

					// Both calls consume their own blocks of the stream, and every later read
					// depends on them consuming exactly what Save wrote.
					m_achievements.Load (reader, formatVersion);
					LoadPermanentUpgrades (reader, formatVersion);
					m_currentBattle = reader.ReadInt32 ();
					// Kept at 1 or more because the battles step below indexes m_battlesHistory at
					// m_currentBattle - 1.
					if (m_currentBattle < 1)
					{
						m_currentBattle = 1;
					}
					m_totalBattles = reader.ReadInt32 ();
					m_userID = reader.ReadString ();
					m_facebookEmail = reader.ReadString ();
					m_facebookFirstName = reader.ReadString ();
					m_facebookLastName = reader.ReadString ();
					m_facebookID = reader.ReadString ();
					m_receivedFacebookBonus = reader.ReadBoolean ();
					m_twitterUsername = reader.ReadString ();
					m_receivedTwitterBonus = reader.ReadBoolean ();
					m_playerTotalXp = reader.ReadInt32 ();
					m_playerLevel = reader.ReadInt32 ();

					m_currentSession = reader.ReadInt32 ();
					m_promotionsHistorySize = reader.ReadInt32 ();
					// Dictionary.Add throws on a repeated name. That throw lands in the catch
					// below and makes the whole load return false.
					for (int i = 0; i < m_promotionsHistorySize; i++)
					{
						string promoName = reader.ReadString ();
						PromotionHistory promoHistory = new PromotionHistory (reader.ReadInt32 (), reader.ReadString ());
						m_promotionsHistory.Add (promoName, promoHistory);
					}

					m_playerSegmentsCount = reader.ReadInt32 ();
					for (int i = 0; i < m_playerSegmentsCount; i++)
					{
						m_playerSegment.Add (reader.ReadString ());
					}

					m_localNotificationsCount = reader.ReadInt32 ();
					for (int i = 0; i < m_localNotificationsCount; i++)
					{
						m_localNotificationsIds.Add (reader.ReadInt32 ());
					}

					m_averageSessionDuration = (float)reader.ReadDecimal ();
					m_installDate = reader.ReadString ();
					m_installVersion = reader.ReadString ();
					m_dataVersion = reader.ReadString ();

					m_lastOpeningDate = reader.ReadString ();
					m_realMoneyPurchasesCount = reader.ReadInt32 ();
					m_realMoneyPurchasesAmount = (float)reader.ReadDecimal ();

					m_coinDoublerEnabled = reader.ReadBoolean ();
					m_birthDate = reader.ReadString ();
					// An empty birth date skips the check. A non-empty one that
					// UnityEx.ValidateYearsDelta rejects with 13 turns social networks off for
					// this run.
					if (m_birthDate != string.Empty && !UnityEx.ValidateYearsDelta (m_birthDate, 13))
					{
						m_socialNetworksEnabled = false;
					}

					// Format 3 files have no battle block, so they get a list rebuilt from
					// m_currentBattle by UpgradeToVer4 instead.
					if (formatVersion >= 4)
					{
						m_savedBattlesSize = reader.ReadInt32 ();
						for (int i = 0; i < m_savedBattlesSize; i++)
						{	
							// Entries from formats 4 to 6 lack the third int, so they get -1 in
							// its place.
							if(formatVersion < 7)
							{	
								m_battlesHistory.Add (new BattleHistory (reader.ReadBoolean (), reader.ReadInt32(), -1));
							}
							else
							{
								m_battlesHistory.Add (new BattleHistory (reader.ReadBoolean (), reader.ReadInt32(), reader.ReadInt32()));
							}
						}

						// Forces the list to exactly BATTLES_SIZE entries. For example, 80 stored
						// entries keep all 80 and gain 20 locked, zero-score ones. With 120
						// stored, only the first 100 are kept.
						if (m_savedBattlesSize != BATTLES_SIZE)
						{
							System.Collections.Generic.List<BattleHistory> newBattlesHistory = new System.Collections.Generic.List<BattleHistory> (BATTLES_SIZE);
							for (int i = 0; i < BATTLES_SIZE; i++)
							{
								if (i < m_savedBattlesSize)
								{
									newBattlesHistory.Add (m_battlesHistory [i]);
								}
								else
								{
									newBattlesHistory.Add (new BattleHistory (false, 0, -1));
								}
							}
						
							m_battlesHistory = newBattlesHistory;
						}

						// Moves the player past a finished last battle. For example, with 50
						// stored entries, m_currentBattle 50 and a best score above 0 in entry
						// index 49, m_currentBattle becomes 51.
						if (m_currentBattle == m_savedBattlesSize && m_battlesHistory [m_currentBattle - 1].bestScore > 0)
						{
							m_currentBattle++;
						}

						// Caps the battle number after the step above, so a finished battle 100
						// leaves m_currentBattle at 100.
						if (m_currentBattle > BATTLES_SIZE)
						{
							m_currentBattle = BATTLES_SIZE;
						}
					}
					else
					{
						UpgradeToVer4 ();
					}

					// Formats below 5 leave these two flags at the values they held before Load
					// ran.
					if (formatVersion >= 5)
					{
						m_notificationsEnabled = reader.ReadBoolean ();
						m_receivedGoogleBonus = reader.ReadBoolean ();
					}

					// Files without a scratch-card date restart that timer at the current UTC
					// time, with one bonus day.
					if (formatVersion >= 6)
					{
						m_lastScratchCardDate = reader.ReadString ();
						m_bonusDays = reader.ReadInt32 ();
					}
					else
					{
						System.DateTime now = System.DateTime.UtcNow;
						// The format writes the day without zero padding, and the same pattern is
						// used everywhere these dates are produced.
						m_lastScratchCardDate = now.ToString ("yyyy-MM-d HH:mm");
						m_bonusDays = 1;
					}

					if (formatVersion >= 7)
					{
						m_secondOpening = reader.ReadBoolean ();
					}
					else
					{
						m_secondOpening = false;
					}

					// Files older than format 8 start with five lives and a recharge time of now,
					// UTC. A brand new profile instead takes GameSettings.m_maxLives in
					// ResetPersistent.
					if (formatVersion >= 8)
					{
						m_currentLives = reader.ReadInt32 ();
						m_lastRechargeDate = reader.ReadString ();
					}
					else
					{
						m_currentLives = 5;
						System.DateTime now = System.DateTime.UtcNow;
						m_lastRechargeDate = now.ToString ("yyyy-MM-d HH:mm");
					}

					// Streams are closed here only on success. The catch closes them when a read
					// throws.
					reader.Close ();
					fp.Close ();
					
					if (GameManager.DEBUG_ENABLED)
					{
						EventManager.RaiseOnDebugLog ("Load successful");
					}
				}
				else
				{
					// ReadOldProfile stops after the birth date, and UpgradeToVer4 then builds the
					// battle list from the loaded m_currentBattle. The notification flags and
					// m_secondOpening keep their prior values.
					ReadOldProfile (fp, reader, formatVersion);
					UpgradeToVer4 ();
					// These files hold nothing newer either: the scratch-card timer and the lives start
					// as for the newer files above without them.
					m_lastScratchCardDate = System.DateTime.UtcNow.ToString ("yyyy-MM-d HH:mm");
					m_bonusDays = 1;
					m_currentLives = 5;
					m_lastRechargeDate = m_lastScratchCardDate;

					reader.Close ();
					fp.Close ();
				}
			}
			catch (System.Exception ex)
			{
				// Either stream may still be null if File.Open or the BinaryReader constructor
				// threw, hence the checks.
				if (reader != null)
				{
					reader.Close ();
				}
				if (fp != null)
				{
					fp.Close ();
				}

				// Fields already read before the failure keep their new values. Only the exception
				// text and the false result mark the failure.
				m_exception = ex.ToString ();

				return false;		
			}
		}
		else
		{
			// A missing file is treated as a new player. CreateDefault also writes the file, so
			// the next launch takes the load path.
			CreateDefault ();
		}

		return true;
	}

	/// <summary>
	/// Reads the format 1 and 2 layout. It matches the newer reader field for field up to the
	/// purchase totals, and then differs only in the version 2 purchase list and the birth-date
	/// block.
	/// </summary>
	public static void ReadOldProfile (System.IO.FileStream fp, System.IO.BinaryReader reader, int version)
	{
		m_totalScore = reader.ReadInt32 ();
		score_killstreak = reader.ReadInt32 ();
		m_mostDayReached = reader.ReadInt32 ();
		m_currencyGold = reader.ReadInt32 ();
		m_currencyCrystals = reader.ReadInt32 ();
		m_lightningAmmo = (float)reader.ReadDecimal ();
		sound = reader.ReadBoolean ();
		music = reader.ReadBoolean ();
		m_showStory = reader.ReadBoolean ();
		int viewedNarratives = reader.ReadInt32 ();

		m_showOnceWaves = new System.Collections.Generic.HashSet<int> ();
		for (int i = 0; i < viewedNarratives; ++i)
		{
			m_showOnceWaves.Add (reader.ReadInt32 ());
		}

		// The version is passed on so each of these blocks is read according to the old file's
		// format.
		m_achievements.Load (reader, version);
		LoadPermanentUpgrades (reader, version);

		m_currentBattle = reader.ReadInt32 ();
		if (m_currentBattle < 1)
		{
			m_currentBattle = 1;
		}
		m_totalBattles = reader.ReadInt32 ();
		m_userID = reader.ReadString ();
		m_facebookEmail = reader.ReadString ();
		m_facebookFirstName = reader.ReadString ();
		m_facebookLastName = reader.ReadString ();
		m_facebookID = reader.ReadString ();
		m_receivedFacebookBonus = reader.ReadBoolean ();
		m_twitterUsername = reader.ReadString ();
		m_receivedTwitterBonus = reader.ReadBoolean ();
		m_playerTotalXp = reader.ReadInt32 ();
		m_playerLevel = reader.ReadInt32 ();

		m_currentSession = reader.ReadInt32 ();
		m_promotionsHistorySize = reader.ReadInt32 ();
		for (int i = 0; i < m_promotionsHistorySize; i++)
		{
			string promoName = reader.ReadString ();
			PromotionHistory promoHistory = new PromotionHistory (reader.ReadInt32 (), reader.ReadString ());
			m_promotionsHistory.Add (promoName, promoHistory);
		}

		m_playerSegmentsCount = reader.ReadInt32 ();
		for (int i = 0; i < m_playerSegmentsCount; i++)
		{
			m_playerSegment.Add (reader.ReadString ());
		}

		m_localNotificationsCount = reader.ReadInt32 ();
		for (int i = 0; i < m_localNotificationsCount; i++)
		{
			m_localNotificationsIds.Add (reader.ReadInt32 ());
		}

		m_averageSessionDuration = (float)reader.ReadDecimal ();
		m_installDate = reader.ReadString ();
		m_installVersion = reader.ReadString ();
		m_dataVersion = reader.ReadString ();
		
		m_lastOpeningDate = reader.ReadString ();
		m_realMoneyPurchasesCount = reader.ReadInt32 ();
		m_realMoneyPurchasesAmount = (float)reader.ReadDecimal ();
		// Format 2 files store one name and one int per real-money purchase. They are read only to
		// move the stream past them, and the values are dropped.
		if (version == 2)
		{
			for (int i = 0; i < m_realMoneyPurchasesCount; i++)
			{
				string purchaseName = reader.ReadString ();
				int purchaseType = reader.ReadInt32 ();
			}
		}

		// Birth date and the coin-doubler flag exist only from version 2. Older files keep the
		// coin-doubler flag it had before the load and give no birth date.
		if (version >= 2)
		{
			m_coinDoublerEnabled = reader.ReadBoolean ();
			m_birthDate = reader.ReadString ();
			if (m_birthDate != string.Empty && !UnityEx.ValidateYearsDelta (m_birthDate, 13))
			{
				m_socialNetworksEnabled = false;
			}
		}
		else
		{
			// Set explicitly so Save never writes a null string for a format 1 profile.
			m_birthDate = string.Empty;
		}

		if (GameManager.DEBUG_ENABLED)
		{
			EventManager.RaiseOnDebugLog ("Load successful old profile");
		}
	}

	/// <summary>
	/// Builds a full BATTLES_SIZE list from m_currentBattle alone, with no scores or ranks. For
	/// example, with m_currentBattle 3, entries 0, 1 and 2 are unlocked and the other 97 are
	/// locked, all with score 0 and rank -1.
	/// </summary>
	private static void UpgradeToVer4 ()
	{
		m_savedBattlesSize = BATTLES_SIZE;
		m_battlesHistory.Clear();

		for (int i = 0; i < BATTLES_SIZE; ++i)
		{
			if(i < m_currentBattle)
			{
				m_battlesHistory.Add (new BattleHistory (true, 0, -1));
			}
			else
			{
				m_battlesHistory.Add (new BattleHistory (false, 0, -1));
			}
		}
		
		// The clamp comes after the loop, so an m_currentBattle above 100 still unlocks every
		// entry.
		if (m_currentBattle > BATTLES_SIZE)
		{
			m_currentBattle = BATTLES_SIZE;
		}

	}

	/// <summary>
	/// Any device language not listed, or a failure reading it, falls back to "English".
	/// </summary>
	public static void ApplyLanguage ()
	{
		try
		{
			switch (UnityEngine.Application.systemLanguage)
			{
			case UnityEngine.SystemLanguage.Portuguese:
				m_language = "Brazilian PT";
				break;

			case UnityEngine.SystemLanguage.French:
				m_language = "French";
				break;

			case UnityEngine.SystemLanguage.German:
				m_language = "German";
				break;

			case UnityEngine.SystemLanguage.Italian:
				m_language = "Italian";
				break;

			case UnityEngine.SystemLanguage.Spanish:
				m_language = "Spanish";
				break;

			default:
				m_language = "English";
				break;
			}
		}
		catch (System.Exception)
		{
			m_language = "English";
		}
	}

	/// <summary>
	/// Writes the whole profile to a side file, then moves it over the profile, so a write that
	/// fails part way leaves the last whole profile in place. Any change to the order or types here
	/// must be matched in Load, or old saves will be misread.
	/// </summary>
	public static void Save ()
	{
		// The side file is this path plus ".tmp", created fresh each time by FileMode.Create.
		string filepath = UnityEngine.Application.persistentDataPath + data_filename;
		using System.IO.FileStream fp = System.IO.File.Open (filepath + ".tmp", System.IO.FileMode.Create);
		System.IO.BinaryWriter writer = new System.IO.BinaryWriter (fp);
		
		// The file was just created empty, so this seek only confirms the write starts at byte 0.
		writer.Seek (0, System.IO.SeekOrigin.Begin);
		// Must come first because Load reads it before anything else to pick a layout.
		writer.Write (FORMAT_VERSION);

		writer.Write (m_totalScore);
		writer.Write (score_killstreak);
		writer.Write (m_mostDayReached);
		writer.Write (m_currencyGold);
		writer.Write (m_currencyCrystals);
		// Cast to decimal because Load reads this field with ReadDecimal.
		writer.Write ((decimal)m_lightningAmmo);
		writer.Write (sound);
		writer.Write (music);
		writer.Write (m_showStory);
		// Writes the count and then the ids. The set's order does not matter, since Load rebuilds
		// a set.
		writer.Write (m_showOnceWaves.Count);
		foreach (int showOnceWave in m_showOnceWaves)
		{
			writer.Write (showOnceWave);
		}

		// These blocks sit between the counters and the battle number. Load reads them in the same
		// place, so they must not move.
		m_achievements.Save (writer);
		SavePermanentUpgrades (writer);

		writer.Write (m_currentBattle);
		writer.Write (m_totalBattles);
		// BinaryWriter.Write(string) throws on null, so every string field written from here on
		// must be non-null. ResetPersistent sets them all to empty or to real values.
		writer.Write (m_userID);
		writer.Write (m_facebookEmail);
		writer.Write (m_facebookFirstName);
		writer.Write (m_facebookLastName);
		writer.Write (m_facebookID);
		writer.Write (m_receivedFacebookBonus);
		writer.Write (m_twitterUsername);
		writer.Write (m_receivedTwitterBonus);
		writer.Write (m_playerTotalXp);
		writer.Write (m_playerLevel);

		writer.Write (m_currentSession);
		// Uses the live dictionary count, and Load reads exactly that many name, int and string
		// triples back.
		writer.Write (m_promotionsHistory.Count);
		foreach (System.Collections.Generic.KeyValuePair<string, PromotionHistory> promoPair in m_promotionsHistory)
		{
			writer.Write (promoPair.Key);
			writer.Write (promoPair.Value.count);
			writer.Write (promoPair.Value.date);
		}

		writer.Write (m_playerSegmentsCount);
		foreach (string seg in m_playerSegment)
		{
			writer.Write (seg);
		}

		writer.Write (m_localNotificationsCount);
		foreach (int localNotifications in m_localNotificationsIds)
		{
			writer.Write (localNotifications);
		}

		writer.Write ((decimal)m_averageSessionDuration);
		writer.Write (m_installDate);
		writer.Write (m_installVersion);
		writer.Write (m_dataVersion);
		
		// Stores the current local time in place of m_lastOpeningDate, so the saved last-opening
		// date is the time of the latest save.
		writer.Write (System.DateTime.Now.ToString ("yyyy-MM-d HH:mm"));
		writer.Write (m_realMoneyPurchasesCount);
		writer.Write ((decimal)m_realMoneyPurchasesAmount);
		writer.Write (m_coinDoublerEnabled);
		writer.Write (m_birthDate);
		// Writes the constant, not the list's count. Load will read this many entries, so
		// m_battlesHistory must hold exactly BATTLES_SIZE items.
		writer.Write (BATTLES_SIZE);
		foreach (BattleHistory b in m_battlesHistory)
		{
			writer.Write (b.unlocked);
			writer.Write (b.bestScore);
			writer.Write (b.facebookRank);
		}

		// These fields follow the battles in the same order as Load's format 5, 6, 7 and 8 blocks.
		writer.Write (m_notificationsEnabled);
		writer.Write (m_receivedGoogleBonus);
		writer.Write (m_lastScratchCardDate);
		writer.Write (m_bonusDays);
		writer.Write (m_secondOpening);
		writer.Write (m_currentLives);
		writer.Write (m_lastRechargeDate);

		// Both streams are closed before the move because the side file cannot be moved while
		// still open. The move with overwrite set then replaces the old profile in one step.
		writer.Close ();
		fp.Close ();
		System.IO.File.Move (filepath + ".tmp", filepath, true);
	}

	public static void ResetTemporary ()
	{
		
	}

	/// <summary>
	/// Puts every saved field into its new-player state without touching the disk. It assigns a new
	/// random user id, and CreateDefault calls it before Save.
	/// </summary>
	public static void ResetPersistent ()
	{
		m_firstOpening = true;
		m_userID = System.Guid.NewGuid().ToString();
		m_facebookEmail = string.Empty;
		m_facebookFirstName = string.Empty;
		m_facebookLastName = string.Empty;
		m_facebookID = string.Empty;
		m_receivedFacebookBonus = false;
		m_twitterUsername = string.Empty;
		m_receivedTwitterBonus = false;
		m_playerTotalXp = 0;
		m_playerLevel = 1;

		m_currentSession = 0;
		m_currentBattle = 1;
		m_totalBattles = 0;

		m_wallHealthLevel = 0;

		m_totalScore = 0;
		score_killstreak = 0;
		m_mostDayReached = 0;
		m_currencyGold = 0;
		m_currencyCrystals = 0;
		m_lightningAmmo = 0;

		sound = true;
		music = true;
		m_showStory = true;

		// Reuses the existing set when there is one, so other code holding it sees it emptied.
		if (m_showOnceWaves != null)
        {
            m_showOnceWaves.Clear ();
        }
        else
        {
			m_showOnceWaves = new System.Collections.Generic.HashSet<int> ();
        }
        
        m_promotionsHistorySize = 0;
		m_promotionsHistory.Clear ();
        
        m_playerSegmentsCount = 0;
        m_playerSegment.Clear ();
        
        m_localNotificationsCount = 0;
        m_localNotificationsIds.Clear ();

		m_averageSessionDuration = 0;
		// The install date has no time part, unlike the other date strings.
		m_installDate = System.DateTime.Now.ToString ("yyyy-MM-d");
        m_installVersion = Constants.VersionString ();
		m_dataVersion = Constants.DATA_VERSION.ToString ();
        
        m_lastOpeningDate = System.DateTime.Now.ToString ("yyyy-MM-d HH:mm");
        m_realMoneyPurchasesCount = 0;
        m_realMoneyPurchasesAmount = 0;
        
        // These reset the achievement block and the upgrade levels that Save writes in its middle
        // section.
        m_achievements.Reset ();
        ResetPermanentUpgrades ();

		// A reset profile starts with the coin doubler off, while the field initializer and format
		// 1 files leave it on.
		m_coinDoublerEnabled = false;
		m_birthDate = string.Empty;

		// The battle list is rebuilt as BATTLES_SIZE locked entries so Save can write exactly that
		// many.
		m_savedBattlesSize = BATTLES_SIZE;
		m_battlesHistory.Clear();
		m_notificationsEnabled = true;
		m_receivedGoogleBonus = false;

		m_lastScratchCardDate = System.DateTime.UtcNow.ToString("yyyy-MM-d HH:mm");
		m_bonusDays = 1;
		m_secondOpening = false;

		for (int i = 0; i < BATTLES_SIZE; ++i) 
		{
			m_battlesHistory.Add (new BattleHistory (false, 0, -1));
		}

		m_currentLives = GameSettings.m_maxLives;
		m_lastRechargeDate = System.DateTime.UtcNow.ToString ("yyyy-MM-d HH:mm");
	}

	/// <summary>
	/// Used by Load when no profile file exists. It resets the fields, writes them at once, then
	/// raises EventManager.RaiseOnResetProfile for listeners.
	/// </summary>
	public static void CreateDefault ()
	{
		ResetPersistent ();
		Save ();
		EventManager.RaiseOnResetProfile ();
	}

    /// <summary>
    /// Returns false without changes when PriceData.IsAffordable refuses the price or the currency
    /// is neither listed type.
    /// </summary>
    public static bool DoTransaction (PriceTag pricetag)
    {
        if (!PriceData.IsAffordable (pricetag))
		{
			return false;
		}

        switch (pricetag.m_currency)
        {
            case CurrencyType.CRYSTALS:
                // Crystal spending is saved to disk at once.
                m_currencyCrystals -= pricetag.m_cost;
                Save ();

				return true;

			case CurrencyType.GOLD:
                // Gold spending changes only memory and reaches the file at the next Save.
                m_currencyGold -= pricetag.m_cost;
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Returns true only when the id is new, and each new id triggers a full Save. For example,
    /// adding 7 twice saves once, and the second call returns false.
    /// </summary>
    public static bool AddOnceShownWave (int id)
    {
        foreach (int wave in m_showOnceWaves)
        {
            if (wave == id)
            {
                return false;
            }
        }
        
        m_showOnceWaves.Add (id);
        Save ();

        return true;
    }

    /// <summary>
    /// Checks membership by scanning the set. It reads the same ids that AddOnceShownWave records.
    /// </summary>
    public static bool AlreadySpawned (int id)
    {
        foreach (int wave in m_showOnceWaves)
        {
            if (wave == id)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Reads 11 upgrade levels, three unlock flags, the selected elemental and eight element and
    /// mana levels. The order must match SavePermanentUpgrades exactly or every later field in the
    /// profile shifts.
    /// </summary>
    public static void LoadPermanentUpgrades (System.IO.BinaryReader stream, int version)
    {
		m_luckLevel = stream.ReadInt32 ();
		m_scavengeLevel = stream.ReadInt32 ();
		m_pickupHealthLevel = stream.ReadInt32 ();
		m_pickupShieldLevel = stream.ReadInt32 ();
		m_pickupGoldLevel = stream.ReadInt32 ();
		m_pickupManaLevel = stream.ReadInt32 ();
		m_ballistaArrowSpeedLevel = stream.ReadInt32 ();
		m_ballistaArrowRadiusLevel = stream.ReadInt32 ();
		m_ballistaCriticalLevel = stream.ReadInt32 ();
		m_ballistaRateOfFireLevel = stream.ReadInt32 ();
		m_wallHealthLevel = stream.ReadInt32 ();

		m_iceUnlocked = stream.ReadBoolean ();
		m_fireUnlocked = stream.ReadBoolean ();
		m_earthUnlocked = stream.ReadBoolean ();
		m_selectedElemental = stream.ReadInt32 ();

		m_iceSlowDurationLevel = stream.ReadInt32 ();
		m_iceFreezeChanceLevel = stream.ReadInt32 ();
		m_earthNumOfBouldersLevel = stream.ReadInt32 ();
		m_earthDurationLevel = stream.ReadInt32 ();
		m_fireTrapDurationLevel = stream.ReadInt32 ();
		m_fireBurnDurationLevel = stream.ReadInt32 ();
		m_manaSizeLevel = stream.ReadInt32 ();
		m_manaRechargeLevel = stream.ReadInt32 ();
    }

    /// <summary>
    /// Write order for this block. It must stay in step with LoadPermanentUpgrades.
    /// </summary>
    public static void SavePermanentUpgrades (System.IO.BinaryWriter stream)
    {
		stream.Write (m_luckLevel);
		stream.Write (m_scavengeLevel);
		stream.Write (m_pickupHealthLevel);
		stream.Write (m_pickupShieldLevel);
		stream.Write (m_pickupGoldLevel);
		stream.Write (m_pickupManaLevel);
		stream.Write (m_ballistaArrowSpeedLevel);
		stream.Write (m_ballistaArrowRadiusLevel);
		stream.Write (m_ballistaCriticalLevel);
		stream.Write (m_ballistaRateOfFireLevel);
		stream.Write (m_wallHealthLevel);

		stream.Write (m_iceUnlocked);
		stream.Write (m_fireUnlocked);
		stream.Write (m_earthUnlocked);
		stream.Write (m_selectedElemental);

		stream.Write (m_iceSlowDurationLevel);
		stream.Write (m_iceFreezeChanceLevel);
		stream.Write (m_earthNumOfBouldersLevel);
		stream.Write (m_earthDurationLevel);
		stream.Write (m_fireTrapDurationLevel);
		stream.Write (m_fireBurnDurationLevel);
		stream.Write (m_manaSizeLevel);
		stream.Write (m_manaRechargeLevel);
    }

    public static void ResetPermanentUpgrades ()
    {
		m_luckLevel = 0;
		m_scavengeLevel = 0;
		m_pickupHealthLevel = 0;
		m_pickupShieldLevel = 0;
		m_pickupGoldLevel = 0;
		m_pickupManaLevel = 0;
		m_ballistaArrowSpeedLevel = 0;
		m_ballistaArrowRadiusLevel = 0;
		m_ballistaCriticalLevel = 0;
		m_ballistaRateOfFireLevel = 0;
		m_wallHealthLevel = 0;

		// Ice starts unlocked and selected as 1, while fire and earth start locked.
		m_iceUnlocked = true;
		m_fireUnlocked = false;
		m_earthUnlocked = false;
		m_selectedElemental = 1;

		m_iceSlowDurationLevel = 0;
		m_iceFreezeChanceLevel = 0;
		m_earthNumOfBouldersLevel = 0;
		m_earthDurationLevel = 0;
		m_fireTrapDurationLevel = 0;
		m_fireBurnDurationLevel = 0;
		m_manaSizeLevel = 0;
		m_manaRechargeLevel = 0;
    }

	/// <summary>
	/// Acts only when GameManager.DEBUG_ENABLED is set, reading the "Save" resource that SaveToXML
	/// writes. Fields it does not touch keep their values, and each missing attribute falls back to
	/// the default given in its call.
	/// </summary>
	public static void LoadFromXML ()
	{
		if (GameManager.DEBUG_ENABLED)
		{
			System.Xml.Linq.XDocument xml = XMLHelper.LoadResource ("Save");
			System.Xml.Linq.XElement root = XMLHelper.GetElement ("save", xml);

			System.Xml.Linq.XElement save = XMLHelper.GetElement ("player_level", root);
			m_playerLevel = XMLHelper.GetAttributeInt (save, "level", 1);

			save = XMLHelper.GetElement ("player_xp", root);
			m_playerTotalXp = XMLHelper.GetAttributeInt (save, "xp", 0);

			save = XMLHelper.GetElement ("current_battle", root);
			m_currentBattle = XMLHelper.GetAttributeInt (save, "index", 1);

			save = XMLHelper.GetElement ("crystals", root);
			m_currencyCrystals = XMLHelper.GetAttributeInt (save, "sum", 0);

			save = XMLHelper.GetElement ("gold", root);
			m_currencyGold = XMLHelper.GetAttributeInt (save, "sum", 0);

			save = XMLHelper.GetElement ("permanent_upgrades", root);
			m_iceSlowDurationLevel = XMLHelper.GetAttributeInt (save, "ice_slow_duration", 0);
			m_iceFreezeChanceLevel = XMLHelper.GetAttributeInt (save, "ice_freeze_chance", 0);
			m_fireTrapDurationLevel = XMLHelper.GetAttributeInt (save, "fire_trap_duration", 0);
			m_fireBurnDurationLevel = XMLHelper.GetAttributeInt (save, "fire_burn_duration", 0);
			m_earthDurationLevel = XMLHelper.GetAttributeInt (save, "earth_duration", 0);
			m_earthNumOfBouldersLevel = XMLHelper.GetAttributeInt (save, "earth_boulders", 0);
			m_manaSizeLevel = XMLHelper.GetAttributeInt (save, "mana_size", 0);
			m_manaRechargeLevel = XMLHelper.GetAttributeInt (save, "mana_recharge", 0);
			m_luckLevel = XMLHelper.GetAttributeInt (save, "luck", 0);
			m_pickupHealthLevel = XMLHelper.GetAttributeInt (save, "pickup_health", 0);
			m_pickupShieldLevel = XMLHelper.GetAttributeInt (save, "pickup_shield", 0);
			m_pickupGoldLevel = XMLHelper.GetAttributeInt (save, "pickup_gold", 0);
			m_pickupManaLevel = XMLHelper.GetAttributeInt (save, "pickup_mana", 0);
			m_ballistaArrowSpeedLevel = XMLHelper.GetAttributeInt (save, "ballista_arrow_speed", 0);
			m_ballistaArrowRadiusLevel = XMLHelper.GetAttributeInt (save, "ballista_arrow_radius", 0);
			m_ballistaCriticalLevel = XMLHelper.GetAttributeInt (save, "ballista_critical", 0);
			m_ballistaRateOfFireLevel = XMLHelper.GetAttributeInt (save, "ballista_rate_of_fire", 0);
			m_wallHealthLevel = XMLHelper.GetAttributeInt (save, "wall", 0);
		}
	}

	/// <summary>
	/// Each call adds a comma before the new pair and a comma and space after it. For example, an
	/// empty s with title "A" and value 1 gives ",A: 1, ".
	/// </summary>
	private static string AppendDump (string s, string title, object val)
	{
		return string.Format ("{0},{1}: {2}, ", s, title, val);
	}

	/// <summary>
	/// Builds one line from many fields for diagnostics, starting with the exception from the last
	/// failed Load. The battle list, lives and recharge date are not included.
	/// </summary>
	public static string DebugDump ()
	{
		string debugString = string.Empty;

		debugString = AppendDump (debugString, "Exception", m_exception);
		debugString = AppendDump (debugString, "FormatVer", FORMAT_VERSION);
		debugString = AppendDump (debugString, "UserId", m_userID);
		debugString = AppendDump (debugString, "FacebookEmail", m_facebookEmail);
		debugString = AppendDump (debugString, "FacebookFirstName", m_facebookFirstName);
		debugString = AppendDump (debugString, "FacebookLastName", m_facebookLastName);
		debugString = AppendDump (debugString, "FacebookId", m_facebookID);
		debugString = AppendDump (debugString, "FacebookBonus", m_receivedFacebookBonus);
		debugString = AppendDump (debugString, "TwitterUser", m_twitterUsername);
		debugString = AppendDump (debugString, "TwitterBonus", m_receivedTwitterBonus);
		debugString = AppendDump (debugString, "PlayerLevel", m_playerLevel);
		debugString = AppendDump (debugString, "PlayerXp", m_playerTotalXp);
		
		debugString = AppendDump (debugString, "TotalScore", m_totalScore);
		debugString = AppendDump (debugString, "Killstreak", score_killstreak);
		debugString = AppendDump (debugString, "DaysReached", m_mostDayReached);
		debugString = AppendDump (debugString, "Sound", sound);
		debugString = AppendDump (debugString, "Music", music);
		debugString = AppendDump (debugString, "ShowStory", m_showStory);
		debugString = AppendDump (debugString, "Crystals", m_currencyCrystals);
		debugString = AppendDump (debugString, "Gold", m_currencyGold);
		debugString = AppendDump (debugString, "Lightning", m_lightningAmmo);
		
		debugString = AppendDump (debugString, "IceUnlocked", m_iceUnlocked);
		debugString = AppendDump (debugString, "FireUnlocked", m_fireUnlocked);
		debugString = AppendDump (debugString, "EarthUnlocked", m_earthUnlocked);
		debugString = AppendDump (debugString, "SelectedElement", m_selectedElemental);
		debugString = AppendDump (debugString, "IceSlowLevel", m_iceSlowDurationLevel);
		debugString = AppendDump (debugString, "IceFreezeLevel", m_iceFreezeChanceLevel);
		debugString = AppendDump (debugString, "EarthBoulderLevel", m_earthNumOfBouldersLevel);
		debugString = AppendDump (debugString, "EarthDurationLevel", m_earthDurationLevel);
		debugString = AppendDump (debugString, "FireDurationLevel", m_fireTrapDurationLevel);
		debugString = AppendDump (debugString, "FireBurnLevel", m_fireBurnDurationLevel);
		debugString = AppendDump (debugString, "ManaSizeLevel", m_manaSizeLevel);
		debugString = AppendDump (debugString, "ManaChargeLevel", m_manaRechargeLevel);
		debugString = AppendDump (debugString, "LuckLevel", m_luckLevel);
		debugString = AppendDump (debugString, "ScavengeLevel", m_scavengeLevel);
		debugString = AppendDump (debugString, "HealthPickLevel", m_pickupHealthLevel);
		debugString = AppendDump (debugString, "ShieldPickLevel", m_pickupShieldLevel);
		debugString = AppendDump (debugString, "GoldPickLevel", m_pickupGoldLevel);
		debugString = AppendDump (debugString, "ManaPickLevel", m_pickupManaLevel);
		debugString = AppendDump (debugString, "ArrowSpeedLevel", m_ballistaArrowSpeedLevel);
		debugString = AppendDump (debugString, "ArrowRadiusLevel", m_ballistaArrowRadiusLevel);
		debugString = AppendDump (debugString, "ArrowCritLevel", m_ballistaCriticalLevel);
		debugString = AppendDump (debugString, "ArrowRateLevel", m_ballistaRateOfFireLevel);
		debugString = AppendDump (debugString, "WallLevel", m_wallHealthLevel);

		debugString = AppendDump (debugString, "CurrentBattle", m_currentBattle);
		debugString = AppendDump (debugString, "TotalBattles", m_totalBattles);
		debugString = AppendDump (debugString, "CurrentSession", m_currentSession);
		debugString = AppendDump (debugString, "AvgSessionDuration", m_averageSessionDuration);
		debugString = AppendDump (debugString, "InstallDate", m_installDate);
		debugString = AppendDump (debugString, "InstallVer", m_installVersion);
		debugString = AppendDump (debugString, "LastOpenDate", m_lastOpeningDate);
		debugString = AppendDump (debugString, "MoneyPurchaseCount", m_realMoneyPurchasesCount);
		debugString = AppendDump (debugString, "MoneyPurchaseAmount", m_realMoneyPurchasesAmount);
		debugString = AppendDump (debugString, "DataVersion", m_dataVersion);
		
		debugString = AppendDump (debugString, "FirstOpen", m_firstOpening);
		debugString = AppendDump (debugString, "CoinDoubler", m_coinDoublerEnabled);
		debugString = AppendDump (debugString, "BirthDate", m_birthDate);
		debugString = AppendDump (debugString, "SocialNetwork", m_socialNetworksEnabled);
		debugString = AppendDump (debugString, "Language", m_language);
		debugString = AppendDump (debugString, "SavedBattleSize", m_savedBattlesSize);
		debugString = AppendDump (debugString, "NotificationsEnabled", m_notificationsEnabled);
		debugString = AppendDump (debugString, "GoogleBonus", m_receivedGoogleBonus);
		debugString = AppendDump (debugString, "LastScratch", m_lastScratchCardDate);
		debugString = AppendDump (debugString, "BonusDays", m_bonusDays);
		debugString = AppendDump (debugString, "SecondOpen", m_secondOpening);

		return debugString;
	}

	/// <summary>
	/// Has an effect only when debugging is enabled. It writes the subset read by LoadFromXML to
	/// Resources/Save.xml under Application.dataPath. The attribute names must match the
	/// ones LoadFromXML reads.
	/// </summary>
	public static void SaveToXML ()
	{
		if (GameManager.DEBUG_ENABLED)
		{
			System.Xml.Linq.XDocument xDoc = new System.Xml.Linq.XDocument ();

			System.Xml.Linq.XElement save = new System.Xml.Linq.XElement ("save");

			System.Xml.Linq.XElement elem = new System.Xml.Linq.XElement ("player_level");
			System.Xml.Linq.XAttribute attr = new System.Xml.Linq.XAttribute ("level", m_playerLevel.ToString ());
			elem.Add (attr);
			save.Add (elem);

			elem = new System.Xml.Linq.XElement ("player_xp");
			attr = new System.Xml.Linq.XAttribute ("xp", m_playerTotalXp.ToString ());
			elem.Add (attr);
			save.Add (elem);
			
			elem = new System.Xml.Linq.XElement ("current_battle");
			attr = new System.Xml.Linq.XAttribute ("index", m_currentBattle.ToString ());
			elem.Add (attr);
			save.Add (elem);

			elem = new System.Xml.Linq.XElement ("crystals");
			attr = new System.Xml.Linq.XAttribute ("sum", m_currencyCrystals.ToString ());
			elem.Add (attr);
			save.Add (elem);

			elem = new System.Xml.Linq.XElement ("gold");
			attr = new System.Xml.Linq.XAttribute ("sum", m_currencyGold.ToString ());
			elem.Add (attr);
			save.Add (elem);

			elem = new System.Xml.Linq.XElement ("permanent_upgrades");
			attr = new System.Xml.Linq.XAttribute ("ice_slow_duration", m_iceSlowDurationLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("ice_freeze_chance", m_iceFreezeChanceLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("fire_trap_duration", m_fireTrapDurationLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("fire_burn_duration", m_fireBurnDurationLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("earth_duration", m_earthDurationLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("earth_boulders", m_earthNumOfBouldersLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("mana_size", m_manaSizeLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("mana_recharge", m_manaRechargeLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("luck", m_luckLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("pickup_health", m_pickupHealthLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("pickup_shield", m_pickupShieldLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("pickup_gold", m_pickupGoldLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("pickup_mana", m_pickupManaLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("ballista_arrow_speed", m_ballistaArrowSpeedLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("ballista_arrow_radius", m_ballistaArrowRadiusLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("ballista_critical", m_ballistaCriticalLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("ballista_rate_of_fire", m_ballistaRateOfFireLevel.ToString ());
			elem.Add (attr);

			attr = new System.Xml.Linq.XAttribute ("wall", m_wallHealthLevel.ToString ());
			elem.Add (attr);

			save.Add (elem);

			xDoc.Add (save);
			xDoc.Save (UnityEngine.Application.dataPath + "/Resources/Save.xml");
		}
	}
}
