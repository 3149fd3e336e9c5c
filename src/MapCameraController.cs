using UnityEngine;

/// <summary>
/// Pans the map camera when the player drags the map.
/// </summary>
public class MapCameraController : MonoBehaviour
{
	private ScreenMap m_screen;

	private int m_fingerIndex = -1;
	private Vector2 m_lastPosition;
	private bool m_dragging;

	public void Awake()
	{
		m_screen = FindObjectOfType(typeof(ScreenMap)) as ScreenMap;
	}

	private void OnEnable()
	{
		FingerGestures.OnFingerDown += OnFingerDown;
		FingerGestures.OnFingerMove += OnFingerMove;
		FingerGestures.OnFingerUp += OnFingerUp;
	}

	private void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDown;
		FingerGestures.OnFingerMove -= OnFingerMove;
		FingerGestures.OnFingerUp -= OnFingerUp;
	}

	/// <summary>
	/// True while the map is being dragged, so a node under the finger is not clicked.
	/// </summary>
	public bool IsDragging()
	{
		return m_dragging;
	}

	/// <summary>
	/// The map pans only while its screen is shown and idle: no button held, no popup open, no fade.
	/// </summary>
	private bool CanPan()
	{
		return m_screen.gameObject.activeInHierarchy && !m_screen.IsButtonPressed() && !m_screen.IsPopupActive() && !m_screen.IsTransition();
	}

	private void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		if (m_fingerIndex == -1)
		{
			m_fingerIndex = fingerIndex;
			m_lastPosition = fingerPos;
		}
	}

	/// <summary>
	/// A finger that has moved further than a tap drags the map the other way, so the map follows it.
	/// </summary>
	private void OnFingerMove(int fingerIndex, Vector2 fingerPos)
	{
		if (fingerIndex != m_fingerIndex || !CanPan())
		{
			return;
		}
		if (!m_dragging && FingerGestures.GetFinger(fingerIndex).DistanceFromStart <= FingerGestures.TAP_DISTANCE)
		{
			return;
		}
		m_dragging = true;
		Vector2 delta = fingerPos - m_lastPosition;
		transform.localPosition -= new Vector3(delta.x, delta.y, 0f);
		m_lastPosition = fingerPos;
	}

	private void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if (fingerIndex == m_fingerIndex)
		{
			m_fingerIndex = -1;
			m_dragging = false;
		}
	}
}
