/// <summary>
/// What a moving enemy does when its target cell cannot be reached: go to the nearest free cell,
/// wait, or give up the move (XML onfail "wait" or "skip").
/// </summary>
public enum BEHAVIOUR_FAIL
{
	NEAREST,
	WAIT,
	SKIP
}
