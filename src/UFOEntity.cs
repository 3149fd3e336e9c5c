/// <summary>
/// The UFO of a wave that has one; it flies the wave's scripted steps (UFOBehaviourNode).
/// </summary>
public class UFOEntity : GameEntity
{
}
