/// <summary>
/// The steps of a UFO's scripted flight (XML action type "move", "idle", "enter", "exit", "open",
/// "close").
/// </summary>
public enum UFOBehaviourType
{
	MOVE,
	IDLE,
	ENTER,
	EXIT,
	OPEN,
	CLOSE
}
