using UnityEngine;

/// <summary>
/// iOS achievements manager, inherits basic functionallity from main achievement manager
/// </summary>
public class IOSAchievementsManager : BaseAchievementsManager
{
}
