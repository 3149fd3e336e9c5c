/// <summary>
/// Stores one battle's unlock state and best score; facebookRank defaults to -1 when omitted.
/// </summary>
public class BattleHistory
{
	public bool unlocked;
	public int bestScore;
	public int facebookRank;
	
	public BattleHistory (bool unlocked, int bestScore, int facebookRank = -1) {
		this.unlocked = unlocked;
		this.bestScore = bestScore;
		this.facebookRank = facebookRank;
	}
}
