/*
 * Reshapes PulseBehaviour's ramp: the AnimationCurve value at the current pulse progress sets the
 * fraction of the start-to-end scale span.
 */
using UnityEngine;

public class PulseCurveBehaviour : PulseBehaviour
{
	public AnimationCurve curve = AnimationCurve.Linear( 0f, 1f, 1f, 2f );

	protected override float Evaluate (float startingScale, float endingScale, float pulseProgress)
	{
		return startingScale + (endingScale - startingScale) * curve.Evaluate(pulseProgress);
	}
}
