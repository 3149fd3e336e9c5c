using UnityEngine;

/// <summary>
/// Animates the scale, alpha and rotation of one on-screen-effect part over time with Easing. Each
/// of the three runs on its own; a new call replaces the running one of its kind. loops is the number
/// of runs (0 = until replaced or hidden), pingPong runs every second loop backwards, ignoreTimeScale
/// times the animation on real time instead of game time.
/// </summary>
public class UIAnimator : MonoBehaviour
{
	/// <summary>
	/// One running animation: eased from m_from to m_to over m_time seconds after m_delay.
	/// </summary>
	private class Track
	{
		public bool m_active;
		public float m_time;
		public float m_delay;
		public EasingType m_easing;
		public int m_loops;
		public bool m_pingPong;
		public bool m_ignoreTimeScale;
		public float m_startTime;

		public void Start(float time, float delay, EasingType easing, int loops, bool pingPong, bool ignoreTimeScale)
		{
			m_active = true;
			m_time = time;
			m_delay = delay;
			m_easing = easing;
			m_loops = loops;
			m_pingPong = pingPong;
			m_ignoreTimeScale = ignoreTimeScale;
			m_startTime = Now(ignoreTimeScale);
		}

		/// <summary>
		/// Seconds into the current loop and whether it runs backwards; false while the delay lasts.
		/// At the end the track stops on the last loop's final value.
		/// </summary>
		public bool Step(out float t, out bool backwards)
		{
			t = 0f;
			backwards = false;
			float elapsed = Now(m_ignoreTimeScale) - m_startTime - m_delay;
			if (elapsed < 0f)
			{
				return false;
			}
			int loop = m_time > 0f ? (int)(elapsed / m_time) : int.MaxValue;
			if (m_time <= 0f || (m_loops > 0 && loop >= m_loops))
			{
				m_active = false;
				loop = m_loops > 0 ? m_loops - 1 : 0;
				t = m_time;
			}
			else
			{
				t = elapsed - loop * m_time;
			}
			backwards = m_pingPong && loop % 2 == 1;
			return true;
		}

		private static float Now(bool ignoreTimeScale)
		{
			return ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		}
	}

	public Vector3 m_start_scale;
	public UIWidget m_widget;

	private Track m_scale = new Track();
	private Vector3 m_scaleFrom;
	private Vector3 m_scaleTo;

	private Track m_fade = new Track();
	private float m_fadeFrom;
	private float m_fadeTo;

	private Track m_rotate = new Track();
	private float m_rotateFrom;
	private float m_rotateTo;

	private void Awake()
	{
		m_start_scale = transform.localScale;
		m_widget = GetComponent<UIWidget>();
	}

	private void Update()
	{
		float t;
		bool backwards;
		if (m_scale.m_active && m_scale.Step(out t, out backwards))
		{
			transform.localScale = backwards ? Easing.Apply(m_scaleTo, m_scaleFrom, t, m_scale.m_time, m_scale.m_easing) : Easing.Apply(m_scaleFrom, m_scaleTo, t, m_scale.m_time, m_scale.m_easing);
		}
		if (m_fade.m_active && m_fade.Step(out t, out backwards))
		{
			m_widget.alpha = backwards ? Easing.Apply(m_fadeTo, m_fadeFrom, t, m_fade.m_time, m_fade.m_easing) : Easing.Apply(m_fadeFrom, m_fadeTo, t, m_fade.m_time, m_fade.m_easing);
		}
		if (m_rotate.m_active && m_rotate.Step(out t, out backwards))
		{
			float angle = backwards ? Easing.Apply(m_rotateTo, m_rotateFrom, t, m_rotate.m_time, m_rotate.m_easing) : Easing.Apply(m_rotateFrom, m_rotateTo, t, m_rotate.m_time, m_rotate.m_easing);
			transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		}
	}

	public void Scale(Vector3 from, Vector3 to, float time, float delay, EasingType easing, int loops, bool pingPong, bool ignoreTimeScale)
	{
		m_scaleFrom = from;
		m_scaleTo = to;
		m_scale.Start(time, delay, easing, loops, pingPong, ignoreTimeScale);
	}

	/// <summary>
	/// Animates the widget's alpha.
	/// </summary>
	public void Fade(float from, float to, float time, float delay, EasingType easing, int loops, bool pingPong, bool ignoreTimeScale)
	{
		m_fadeFrom = from;
		m_fadeTo = to;
		m_fade.Start(time, delay, easing, loops, pingPong, ignoreTimeScale);
	}

	/// <summary>
	/// Turns the part about the screen axis, in degrees.
	/// </summary>
	public void Rotate(float from, float to, float time, float delay, EasingType easing, int loops, bool pingPong, bool ignoreTimeScale)
	{
		m_rotateFrom = from;
		m_rotateTo = to;
		m_rotate.Start(time, delay, easing, loops, pingPong, ignoreTimeScale);
	}

	/// <summary>
	/// Stops every animation and makes the part invisible (alpha 0); it stays active, so a later
	/// Scale or Fade brings it back.
	/// </summary>
	public void Hide()
	{
		m_scale.m_active = false;
		m_fade.m_active = false;
		m_rotate.m_active = false;
		m_widget.alpha = 0f;
	}
}
