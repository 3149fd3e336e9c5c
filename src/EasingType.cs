/// <summary>
/// Curves for Easing.Apply: IN starts slowly, OUT ends slowly, IN_OUT does both.
/// </summary>
public enum EasingType
{
	LINEAR,
	IN_QUADRATIC,
	OUT_QUADRATIC,
	IN_OUT_QUADRATIC,
	OUT_CUBIC,
	IN_OUT_CUBIC,
	IN_OUT_SINE,
	OUT_EXPONENTIAL,
	IN_BACK_SMALL
}
