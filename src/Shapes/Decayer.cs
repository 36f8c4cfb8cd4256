using UnityEngine;

namespace Shapes {

[System.Serializable]
public class Decayer
{
	public float       decaySpeed; // increase: how fast value goes to 0 with compensation up for time loss
	public float       magnitude;  // multiplier used on shape effects (wobble strength, line thickness, etc)
	public AnimationCurve curve;
	[System.NonSerialized] public float value, valueInv; // internal value ready to use, generally 0 when idle and 1 when trigger point was reached
	[System.NonSerialized] public float t; // internal use + direct access if needed

	
	public void SetT( float v )
	{
		t = v;
	}
	public void Update()
	{
		// t falls by decaySpeed per second and stops at 0; the curve is read at 1 - t, so t = 1
		// gives the curve's start.
		t = Mathf.Max( 0, t - decaySpeed * Time.deltaTime );
		// With an empty curve, t itself is used.
		float v = curve.keys.Length > 0 ? curve.Evaluate(1 - t) : t;
		value = v * magnitude;
		valueInv = (1 - v) * magnitude;
	}

} // class

} // namespace
