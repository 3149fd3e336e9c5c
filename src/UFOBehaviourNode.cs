/// <summary>
/// One step of a UFO's scripted flight: what it does, the grid cell it concerns and how long the
/// step lasts, in seconds. WaveProperties reads it from the wave's ufo actions.
/// </summary>
public class UFOBehaviourNode
{
	public UFOBehaviourType type;
	public Grid2 position;
	public float time;
}
