/*
 * Fits a 3D cinematic camera to the screen shape by interpolating between two ratio presets. The
 * camera's aspect sets the camera distance, the field of view, and the scales of a black-stripes
 * canvas and a background. Runs in edit mode too, adapting whenever the component is enabled.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Cine3DCamera : MonoBehaviour
{
	[Serializable]
	public struct Cine3DRatio
	{
		public int width;
		public int height;
		public float FOV;
		public float zOffset;
		public float blackStripesCanvasScale;
		public float backgroundScale;
		public float aspect {get {return (float)width / (float)height;}}
	}
	
	public Camera camera;
	public RectTransform blackStripesCanvas;
	public Transform backgroundAnchor;
	
	public Cine3DRatio smallestRatio;
	public Cine3DRatio highestRatio;
	
	void OnEnable()
	{
		AdaptZoom();
	}
	public void AdaptZoom()
	{
		// InverseLerp clamps to 0..1, so aspects beyond the presets use the nearer preset; e.g.
		// presets 4:3 (1.33) and 16:9 (1.78) with a camera aspect of 1.55 give about 0.49.
		float value = Mathf.InverseLerp(smallestRatio.aspect, highestRatio.aspect, camera.aspect);
		
		camera.transform.localPosition = new Vector3(0, 0, Mathf.Lerp(smallestRatio.zOffset, highestRatio.zOffset, value));
		camera.fieldOfView = Mathf.Lerp(smallestRatio.FOV, highestRatio.FOV, value);
		
		blackStripesCanvas.localScale = Vector3.one * Mathf.Lerp(smallestRatio.blackStripesCanvasScale, highestRatio.blackStripesCanvasScale, value);
		backgroundAnchor.localScale = Vector3.one * Mathf.Lerp(smallestRatio.backgroundScale, highestRatio.backgroundScale, value);
	}
}
