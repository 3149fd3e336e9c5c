/// <summary>
/// The player's progress toward one achievement (an AchievementIds id).
/// </summary>
public class AchievementItem
{
	public string m_id;
	public int m_progress;
	public int m_target;
}
