using UnityEngine;

/// <summary>
/// A tutorial message of the battle screen, shown and hidden by tutorial triggers.
/// </summary>
public class TutorialMessage : MonoBehaviour
{
	/// <summary>
	/// Whether the game slows down to m_pauseTimeScale while the message is shown.
	/// </summary>
	public bool m_pauseGame;
	public float m_pauseTimeScale;

	/// <summary>
	/// Whether the message has an OK button (battle input is blocked until it is pressed).
	/// </summary>
	public bool HasButton()
	{
		return false;
	}
}
