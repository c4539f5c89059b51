/*
 * Blinks an Image between its starting color and a target color a set number of times, optionally
 * starting from Awake. Stopping restores the starting color.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ColorBlink : MonoBehaviour
{
	[Range(0,100f)]
	[SerializeField]private int blinkCount = 3;
	[SerializeField]private bool playOnAwake;
	[SerializeField]private Color colorTo;
	private Color colorFrom;
	[SerializeField]private float speed = 1;
	private Image img;

	private void Awake()
	{
		img = GetComponent<Image>();
		colorFrom = img.color;

		if (playOnAwake)
		{
			StartBlink();
		}
	}

	public void StartBlink()
	{
		StartCoroutine(BlinkCoroutine());
	}

	public void StopBlink()
	{
		img.color = colorFrom;

		StopAllCoroutines();
	}

	private IEnumerator BlinkCoroutine()
	{
		var t = 0f;

		// Each blink is two units of t because PingPong spans 0 to 1 and back. With blinkCount 3
		// and speed 1, the loop runs about 6 seconds.
		while (t < blinkCount * 2)
		{
			t += Time.deltaTime * speed;
			img.color = Color.Lerp(colorFrom, colorTo, Mathf.PingPong(t, 1.0f));

			yield return null;
		}

		img.color = colorFrom;
	}
}
