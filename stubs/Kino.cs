// Stand-in for the Kino glitch image effects: they hold the values that GlitchManager sets and draw nothing.
namespace Kino
{
	public class AnalogGlitch : UnityEngine.MonoBehaviour
	{
		public float scanLineJitter, verticalJump, horizontalShake, colorDrift;
	}

	public class DigitalGlitch : UnityEngine.MonoBehaviour
	{
		public float intensity;
	}
}
