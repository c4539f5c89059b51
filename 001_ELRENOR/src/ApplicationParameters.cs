/*
 * Singleton asset listing the supported screen aspect presets, each with a camera zoom, a camera
 * offset and a bar UI prefab.
 */
using System.Linq;
using UnityEngine;
using ELRENOR;

[ScriptableSingletonFolder("Parameters")]
public class ApplicationParameters : ScriptableObjectSingleton<ApplicationParameters> {
	public sScreenRatio[] supportedRatios;

	public float maxRatioForBottomBar = 1.38f;
	public float customerBalloonScaleRatio = 1f;

	[System.Serializable]
	public struct sScreenRatio {
		public int width;
		public int height;
		public float cameraZoom;
		public Vector3 cameraPositionOffset;
		public GameBarUI barPrefab;
		public bool horizontalTutorialUI;
	}

	/// <summary>
	/// Picks the preset whose width/height is closest to screenRatio, and ties keep array order.
	/// Example: 1.6 checked against 16:9 (1.78) and 4:3 (1.33) picks 16:9. An empty array throws.
	/// </summary>
	public sScreenRatio NearestRatio(float screenRatio) {
		return supportedRatios
			.OrderBy(presetRatio => Mathf.Abs(screenRatio - (float) presetRatio.width / presetRatio.height))
			.First();
	}

	/// <summary>
	/// Always returns the last preset, so the array's order matters.
	/// </summary>
	public sScreenRatio BarRatio() {
		return supportedRatios[supportedRatios.Length - 1];
	}
}
