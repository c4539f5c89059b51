/*
 * Scrolls the renderer's main texture offset by speed units per second each frame.
 */
using UnityEngine;

public class Water2DScript : MonoBehaviour { 

	Renderer rend;
	Material mat;

	public Vector2 speed = new Vector2(0.01f, 0);

	void Awake () {
		rend = GetComponent<Renderer>();
		// Renderer.material gives this renderer its own material instance, so others sharing the
		// material don't scroll.
		mat = rend.material;
	}
	
	void LateUpdate () {
		Vector2 offset = Time.deltaTime * speed;
		mat.mainTextureOffset += offset;
		
	}
}
