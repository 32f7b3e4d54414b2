/*
 * Gives the eased value for a time, called by BaseTweenObject.Step with b = 0, c = 1 and d =
 * totalTime to get a step's progress. The In, Out and InOut curves are computed directly. The
 * bounce curves are all built from EaseOutBounce. Any ease without a case is taken as an OutIn
 * curve and built from its family's Out and In halves, so this depends on the order of Ease.
 */
using UnityEngine;

/// <summary>
/// Penner easing equations: the value at time t of a change c from b over duration d. Nothing is
/// clamped: past d the curves go on (Linear passes b + c, bounces fall away), which callers use to
/// detect the end.
/// </summary>
public static class Equations
{
	/// <summary>
	/// Overshoot of the Back curves: EaseInBack at half time is c * 0.25 * (2.70158 * 0.5 -
	/// 1.70158), about -0.088c, so it dips below b before rising.
	/// </summary>
	private const float BACK = 1.70158f;

	public static float ChangeFloat(float t, float b, float c, float d, Ease ease)
	{
		switch (ease)
		{
			case Ease.Linear: return c * t / d + b;
			// The assignment inside the expression means every later t is the fraction t/d; t = 1,
			// d = 2 gives c * 0.25 + b.
			case Ease.EaseInQuad: return c * (t /= d) * t + b;
			case Ease.EaseOutQuad: return -c * (t /= d) * (t - 2) + b;
			case Ease.EaseInOutQuad:
				// t is counted in half durations, and below 1 is the first half. For t = 3, d = 4,
				// t becomes 1.5, then --t makes it 0.5, and -c/2 * (0.5 * -1.5 - 1) gives 0.875c.
				if ((t /= d / 2) < 1) return c / 2 * t * t + b;
				return -c / 2 * ((--t) * (t - 2) - 1) + b;
			case Ease.EaseInCubic: return c * (t /= d) * t * t + b;
			case Ease.EaseOutCubic: return c * ((t = t / d - 1) * t * t + 1) + b;
			case Ease.EaseInOutCubic:
				if ((t /= d / 2) < 1) return c / 2 * t * t * t + b;
				return c / 2 * ((t -= 2) * t * t + 2) + b;
			case Ease.EaseInQuart: return c * (t /= d) * t * t * t + b;
			case Ease.EaseOutQuart: return -c * ((t = t / d - 1) * t * t * t - 1) + b;
			case Ease.EaseInOutQuart:
				if ((t /= d / 2) < 1) return c / 2 * t * t * t * t + b;
				return -c / 2 * ((t -= 2) * t * t * t - 2) + b;
			case Ease.EaseInQuint: return c * (t /= d) * t * t * t * t + b;
			case Ease.EaseOutQuint: return c * ((t = t / d - 1) * t * t * t * t + 1) + b;
			case Ease.EaseInOutQuint:
				if ((t /= d / 2) < 1) return c / 2 * t * t * t * t * t + b;
				return c / 2 * ((t -= 2) * t * t * t * t + 2) + b;
			case Ease.EaseInSine: return -c * Mathf.Cos(t / d * (Mathf.PI / 2)) + c + b;
			case Ease.EaseOutSine: return c * Mathf.Sin(t / d * (Mathf.PI / 2)) + b;
			case Ease.EaseInOutSine: return -c / 2 * (Mathf.Cos(Mathf.PI * t / d) - 1) + b;
			// The formula alone gives about c/1024 at t = 0, so the end points are returned
			// exactly.
			case Ease.EaseInExpo: return (t == 0) ? b : c * Mathf.Pow(2, 10 * (t / d - 1)) + b;
			case Ease.EaseOutExpo: return (t == d) ? b + c : c * (-Mathf.Pow(2, -10 * t / d) + 1) + b;
			case Ease.EaseInOutExpo:
				if (t == 0) return b;
				if (t == d) return b + c;
				if ((t /= d / 2) < 1) return c / 2 * Mathf.Pow(2, 10 * (t - 1)) + b;
				return c / 2 * (-Mathf.Pow(2, -10 * --t) + 2) + b;
			case Ease.EaseInCirc: return -c * (Mathf.Sqrt(1 - (t /= d) * t) - 1) + b;
			case Ease.EaseOutCirc: return c * Mathf.Sqrt(1 - (t = t / d - 1) * t) + b;
			case Ease.EaseInOutCirc:
				if ((t /= d / 2) < 1) return -c / 2 * (Mathf.Sqrt(1 - t * t) - 1) + b;
				return c / 2 * (Mathf.Sqrt(1 - (t -= 2) * t) + 1) + b;
			case Ease.EaseInElastic:
			{
				if (t == 0) return b;
				if ((t /= d) == 1) return b + c;
				// The period is 0.3 of the duration, and s shifts the sine by a quarter period.
				float p = d * 0.3f;
				float s = p / 4;
				return -(c * Mathf.Pow(2, 10 * (t -= 1)) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p)) + b;
			}
			case Ease.EaseOutElastic:
			{
				if (t == 0) return b;
				if ((t /= d) == 1) return b + c;
				float p = d * 0.3f;
				float s = p / 4;
				return c * Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + c + b;
			}
			case Ease.EaseInOutElastic:
			{
				if (t == 0) return b;
				if ((t /= d / 2) == 2) return b + c;
				float p = d * (0.3f * 1.5f);
				float s = p / 4;
				if (t < 1) return -0.5f * (c * Mathf.Pow(2, 10 * (t -= 1)) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p)) + b;
				return c * Mathf.Pow(2, -10 * (t -= 1)) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) * 0.5f + c + b;
			}
			case Ease.EaseInBack: return c * (t /= d) * t * ((BACK + 1) * t - BACK) + b;
			case Ease.EaseOutBack: return c * ((t = t / d - 1) * t * ((BACK + 1) * t + BACK) + 1) + b;
			case Ease.EaseInOutBack:
			{
				// InOutBack uses a larger overshoot, about 2.595.
				float s = BACK * 1.525f;
				if ((t /= d / 2) < 1) return c / 2 * (t * t * ((s + 1) * t - s)) + b;
				return c / 2 * ((t -= 2) * t * ((s + 1) * t + s) + 2) + b;
			}
			// EaseInBounce is EaseOutBounce run backward in time: c minus its value at d - t.
			case Ease.EaseInBounce: return c - ChangeFloat(d - t, 0, c, d, Ease.EaseOutBounce) + b;
			case Ease.EaseOutBounce:
				// There are four parabola arcs, split at 1, 2 and 2.5 over 2.75, and their lowest
				// points rise to 0.75, 0.9375 and 0.984375 of c. At t/d = 0.5 the second arc gives
				// about 0.766c.
				if ((t /= d) < (1 / 2.75f)) return c * (7.5625f * t * t) + b;
				if (t < (2 / 2.75f)) return c * (7.5625f * (t -= (1.5f / 2.75f)) * t + 0.75f) + b;
				if (t < (2.5f / 2.75f)) return c * (7.5625f * (t -= (2.25f / 2.75f)) * t + 0.9375f) + b;
				return c * (7.5625f * (t -= (2.625f / 2.75f)) * t + 0.984375f) + b;
			case Ease.EaseInOutBounce:
				if (t < d / 2) return ChangeFloat(t * 2, 0, c, d, Ease.EaseInBounce) * 0.5f + b;
				return ChangeFloat(t * 2 - d, 0, c, d, Ease.EaseOutBounce) * 0.5f + c * 0.5f + b;
		}

		// What is left are the OutIn curves: the family's Out half then its In half. Each family is
		// In, Out, InOut, OutIn in enum order.
		Ease easeOut = (Ease)((int)ease - 2);
		Ease easeIn = (Ease)((int)ease - 3);
		// Each half covers c/2 at double speed. At t = d/4 with OutQuad, the Out half at t' = d/2
		// gives b + 0.375c.
		if (t < d / 2) return ChangeFloat(t * 2, b, c / 2, d, easeOut);
		return ChangeFloat(t * 2 - d, b + c / 2, c / 2, d, easeIn);
	}
}
