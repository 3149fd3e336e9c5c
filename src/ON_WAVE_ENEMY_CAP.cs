/// <summary>
/// What a wave does when spawning it would exceed its enemy cap (XML "spawn", "wait", "partial",
/// "skip").
/// </summary>
public enum ON_WAVE_ENEMY_CAP
{
	SPAWN,
	WAIT,
	PARTIAL,
	SKIP
}
