using UnityEngine;

/// <summary>
/// Interpolates from start to end along an easing curve, t seconds into an animation lasting
/// duration seconds. t is clamped to [0, duration]; from duration on (a duration of 0 included) the
/// result is exactly end.
/// </summary>
public static class Easing
{
	/// <summary>
	/// How far IN_BACK_SMALL first pulls back before it sets off (the usual back curve uses 1.70158).
	/// </summary>
	private const float BACK_SMALL_OVERSHOOT = 0.8f;

	public static float Apply(float start, float end, float t, float duration, EasingType type)
	{
		return start + (end - start) * Progress(t, duration, type);
	}

	public static Vector3 Apply(Vector3 start, Vector3 end, float t, float duration, EasingType type)
	{
		return start + (end - start) * Progress(t, duration, type);
	}

	public static Color Apply(Color start, Color end, float t, float duration, EasingType type)
	{
		return start + (end - start) * Progress(t, duration, type);
	}

	/// <summary>
	/// The eased fraction: 0 at t = 0 and 1 at t = duration (IN_BACK_SMALL dips below 0 on the way).
	/// </summary>
	private static float Progress(float t, float duration, EasingType type)
	{
		if (t >= duration)
		{
			return 1f;
		}
		float x = Mathf.Clamp01(t / duration);
		switch (type)
		{
			case EasingType.IN_QUADRATIC:
				return x * x;
			case EasingType.OUT_QUADRATIC:
				return x * (2f - x);
			case EasingType.IN_OUT_QUADRATIC:
				return x < 0.5f ? 2f * x * x : 1f - 2f * (1f - x) * (1f - x);
			case EasingType.OUT_CUBIC:
				return 1f - (1f - x) * (1f - x) * (1f - x);
			case EasingType.IN_OUT_CUBIC:
				return x < 0.5f ? 4f * x * x * x : 1f - 4f * (1f - x) * (1f - x) * (1f - x);
			case EasingType.IN_OUT_SINE:
				return 0.5f - 0.5f * Mathf.Cos(Mathf.PI * x);
			case EasingType.OUT_EXPONENTIAL:
				return 1f - Mathf.Pow(2f, -10f * x);
			case EasingType.IN_BACK_SMALL:
				return x * x * ((BACK_SMALL_OVERSHOOT + 1f) * x - BACK_SMALL_OVERSHOOT);
			default:
				return x;
		}
	}
}
