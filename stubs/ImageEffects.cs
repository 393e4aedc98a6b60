// Stand-in for Unity's Standard Assets (not the real thing): the camera image effects, as plain behaviours.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		public Shader shader;
		[System.NonSerialized] Material m_Material;

		// Made from `shader` on first use.
		protected Material material { get { if (m_Material == null) m_Material = new Material(shader); return m_Material; } }
	}

	public class NoiseAndGrain : MonoBehaviour { }
	public class VignetteAndChromaticAberration : MonoBehaviour { }
	public class ColorCorrectionCurves : MonoBehaviour { }
	public class BloomOptimized : MonoBehaviour { }
	public class ScreenOverlay : MonoBehaviour { }
	public class SunShafts : MonoBehaviour { }

	public class TiltShift : MonoBehaviour
	{
		public float blurArea = 1f;
	}
}
