using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Score tables: the bonus for winning each battle, the bonus for reaching each player level, and
/// what killing an enemy of each tier is worth.
/// </summary>
public class ScoreProperties
{
	public class BattleBonus
	{
		public int goldBonus;
		public int crystalsBonus;

		/// <summary>
		/// Multiplies the gold of every enemy killed in the battle.
		/// </summary>
		public float enemiesGoldMultiplier;
	}

	public class LevelBonus
	{
		public int goldBonus;
		public int crystalsBonus;
	}

	public class EnemyTier
	{
		public int mana;
		public int score;
		public int gold;
		public int xp;
	}

	/// <summary>
	/// One entry per battle, the first for battle 1 (ScreenGameOver reads battle - 1 once a win has
	/// moved the battle on).
	/// </summary>
	public List<BattleBonus> battleBonuses = new List<BattleBonus>();

	/// <summary>
	/// One entry per level, the first for level 1.
	/// </summary>
	public List<LevelBonus> levelBonuses = new List<LevelBonus>();

	/// <summary>
	/// Percent by which the level bonus grows per level past the end of levelBonuses.
	/// </summary>
	public float levelEndlessDelta;

	public Dictionary<string, EnemyTier> enemyTiers = new Dictionary<string, EnemyTier>();

	/// <summary>
	/// Reads &lt;scores level_endless_delta="10"&gt;
	/// &lt;battles&gt;&lt;battle gold="100" crystals="1" gold_multiplier="1"/&gt;...&lt;/battles&gt;
	/// &lt;levels&gt;&lt;level gold="100" crystals="1"/&gt;...&lt;/levels&gt;
	/// &lt;tiers&gt;&lt;tier id="small" mana="1" score="10" gold="5" xp="10"/&gt;...&lt;/tiers&gt;
	/// &lt;/scores&gt;. Missing numbers read as 0, a missing gold_multiplier as 1.
	/// </summary>
	public ScoreProperties(XElement node)
	{
		levelEndlessDelta = XMLHelper.GetAttributeFloat(node, "level_endless_delta", 0f);

		foreach (XElement el in XMLHelper.GetElements("battles/battle", node))
		{
			BattleBonus bonus = new BattleBonus();
			bonus.goldBonus = XMLHelper.GetAttributeInt(el, "gold", 0);
			bonus.crystalsBonus = XMLHelper.GetAttributeInt(el, "crystals", 0);
			bonus.enemiesGoldMultiplier = XMLHelper.GetAttributeFloat(el, "gold_multiplier", 1f);
			battleBonuses.Add(bonus);
		}

		foreach (XElement el in XMLHelper.GetElements("levels/level", node))
		{
			LevelBonus bonus = new LevelBonus();
			bonus.goldBonus = XMLHelper.GetAttributeInt(el, "gold", 0);
			bonus.crystalsBonus = XMLHelper.GetAttributeInt(el, "crystals", 0);
			levelBonuses.Add(bonus);
		}

		foreach (XElement el in XMLHelper.GetElements("tiers/tier", node))
		{
			EnemyTier tier = new EnemyTier();
			tier.mana = XMLHelper.GetAttributeInt(el, "mana", 0);
			tier.score = XMLHelper.GetAttributeInt(el, "score", 0);
			tier.gold = XMLHelper.GetAttributeInt(el, "gold", 0);
			tier.xp = XMLHelper.GetAttributeInt(el, "xp", 0);
			enemyTiers[XMLHelper.GetAttributeString(el, "id", string.Empty)] = tier;
		}
	}
}
