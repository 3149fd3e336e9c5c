/// <summary>
/// Debug marker showing the splash area of a hit (Console "Splash").
/// </summary>
public class DebugSplashEntity : GameEntity
{
	public void Initialize()
	{
	}
}
