using System.Collections;
using ELRENOR;
using UnityEngine;

/// <summary>
/// Drives the per-instance material values of the renderers under this object through a property
/// block: a tint, an emission used as highlight, and the sprite's texture. Fades and blinks run
/// over milliseconds; a tint blink shows over the tint and ends back on it.
/// </summary>
public class SimpleInstancedMaterialControl : MonoBehaviour
{
	static readonly int colorID = Shader.PropertyToID("_Color");
	static readonly int emissionID = Shader.PropertyToID("_Emission");
	static readonly int mainTexID = Shader.PropertyToID("_MainTex");

	[SerializeField]
	private Color defaultTint = Color.white;

	private Renderer[] renderers;
	private SpriteRenderer spriteRenderer;
	private MaterialPropertyBlock block;

	private Color tint;
	private Color blinkColor;
	private float blinkAmount;
	private float emission;

	private Coroutine tintRoutine;
	private Coroutine emissionRoutine;
	private bool initialized;

	private void Awake()
	{
		Initialize();
	}

	/// <summary>
	/// A button may ask for its renderer before this Awake ran, so every entry point starts here.
	/// </summary>
	private void Initialize()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		tint = defaultTint;
		CheckForMaterialsToControl();
	}

	/// <summary>
	/// Collects the renderers under this object, inactive ones included, and applies the current
	/// values to them.
	/// </summary>
	public void CheckForMaterialsToControl()
	{
		renderers = GetComponentsInChildren<Renderer>(true);
		spriteRenderer = GetComponent<SpriteRenderer>();
		if (!spriteRenderer)
		{
			spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
		}
		UpdateData();
	}

	/// <summary>
	/// Writes tint, emission and the current sprite's texture again, e.g. after the sprite changed.
	/// </summary>
	public void UpdateData()
	{
		Initialize();
		if (renderers == null)
		{
			return;
		}
		if (block == null)
		{
			block = new MaterialPropertyBlock();
		}
		block.SetColor(colorID, Color.Lerp(tint, blinkColor, blinkAmount));
		block.SetFloat(emissionID, emission);
		if (spriteRenderer && spriteRenderer.sprite)
		{
			block.SetTexture(mainTexID, spriteRenderer.sprite.texture);
		}
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i])
			{
				renderers[i].SetPropertyBlock(block);
			}
		}
	}

	public Sprite GetSprite()
	{
		Initialize();
		return spriteRenderer ? spriteRenderer.sprite : null;
	}

	public SpriteRenderer GetSpriteRenderer()
	{
		Initialize();
		return spriteRenderer;
	}

	public void SetTint(Color color)
	{
		tint = color;
		UpdateData();
	}

	public void SetDefaultTintAndApply(Color color)
	{
		defaultTint = color;
		SetTint(color);
	}

	public void ShowObject()
	{
		SetObjectVisibility(true);
	}

	public void SetObjectVisibility(bool show)
	{
		Initialize();
		if (renderers == null)
		{
			return;
		}
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i])
			{
				renderers[i].enabled = show;
			}
		}
	}

	#region Tint blinks

	public void ErrorBlink()
	{
		GameParameters p = ScriptableObjectSingleton<GameParameters>.Instance;
		BlinkTint(p.materialErrorBlinkColor, p.materialErrorNumberOfBlinks, p.materialErrorOneBlinkDuration);
	}

	public void FlickBlink()
	{
		GameParameters p = ScriptableObjectSingleton<GameParameters>.Instance;
		BlinkTint(p.materialFlickColor, p.materialFlickNumberOfBlinks, p.materialFlickBlinkDuration);
	}

	/// <summary>
	/// Each blink goes from the tint to color and back in oneBlinkDuration milliseconds.
	/// </summary>
	public void BlinkTint(Color color, int numberOfBlinks, int oneBlinkDuration)
	{
		StopRoutine(ref tintRoutine);
		blinkAmount = 0f;
		if (!isActiveAndEnabled)
		{
			UpdateData();
			return;
		}
		blinkColor = color;
		tintRoutine = StartCoroutine(BlinkTintRoutine(numberOfBlinks, oneBlinkDuration));
	}

	private IEnumerator BlinkTintRoutine(int numberOfBlinks, int oneBlinkDuration)
	{
		for (int i = 0; i < numberOfBlinks; i++)
		{
			yield return Blink(oneBlinkDuration, t => blinkAmount = t);
		}
		tintRoutine = null;
	}

	#endregion

	#region Emission highlight

	public void FadeInEmission()
	{
		GameParameters p = ScriptableObjectSingleton<GameParameters>.Instance;
		FadeInEmission(p.materialHighlightEmission, p.materialHighlightFadeSpeed);
	}

	/// <summary>
	/// Brings the emission to value in fadeDuration milliseconds.
	/// </summary>
	public void FadeInEmission(float value, int fadeDuration)
	{
		FadeEmissionTo(value, fadeDuration);
	}

	public void FadeOutEmission()
	{
		GameParameters p = ScriptableObjectSingleton<GameParameters>.Instance;
		FadeOutEmission(p.materialHighlightEmission, p.materialHighlightFadeSpeed);
	}

	/// <summary>
	/// Takes the emission from value down to zero, at the pace of a fade in of fadeDuration.
	/// </summary>
	public void FadeOutEmission(float value, int fadeDuration)
	{
		int duration = value > 0f ? (int)(fadeDuration * Mathf.Clamp01(emission / value)) : 0;
		FadeEmissionTo(0f, duration);
	}

	/// <summary>
	/// Blinks the highlight emission until StopHighlightBlink or StopHighlight.
	/// </summary>
	public void HighlightBlink()
	{
		StopRoutine(ref emissionRoutine);
		if (!isActiveAndEnabled)
		{
			return;
		}
		emissionRoutine = StartCoroutine(HighlightBlinkRoutine());
	}

	public void StopHighlightBlink()
	{
		StopHighlight();
	}

	/// <summary>
	/// Ends any fade or blink of the emission and turns it off.
	/// </summary>
	public void StopHighlight()
	{
		StopRoutine(ref emissionRoutine);
		emission = 0f;
		UpdateData();
	}

	private IEnumerator HighlightBlinkRoutine()
	{
		GameParameters p = ScriptableObjectSingleton<GameParameters>.Instance;
		while (true)
		{
			yield return Blink(p.materialHighlightOneBlinkDuration, t => emission = t * p.materialHighlightEmission);
		}
	}

	private void FadeEmissionTo(float target, int fadeDuration)
	{
		StopRoutine(ref emissionRoutine);
		if (fadeDuration <= 0 || !isActiveAndEnabled)
		{
			emission = target;
			UpdateData();
			return;
		}
		emissionRoutine = StartCoroutine(FadeEmissionRoutine(target, fadeDuration));
	}

	private IEnumerator FadeEmissionRoutine(float target, int fadeDuration)
	{
		float start = emission;
		float time = 0f;
		float duration = fadeDuration / 1000f;
		while (time < duration)
		{
			emission = Mathf.Lerp(start, target, time / duration);
			UpdateData();
			yield return null;
			time += Time.deltaTime;
		}
		emission = target;
		UpdateData();
		emissionRoutine = null;
	}

	#endregion

	/// <summary>
	/// One blink: set goes from 0 up to 1 in the first half of the duration and back to 0 in the
	/// second half.
	/// </summary>
	private IEnumerator Blink(int oneBlinkDuration, System.Action<float> set)
	{
		float duration = oneBlinkDuration / 1000f;
		float time = 0f;
		while (time < duration)
		{
			set(1f - Mathf.Abs(2f * time / duration - 1f));
			UpdateData();
			yield return null;
			time += Time.deltaTime;
		}
		set(0f);
		UpdateData();
	}

	private void StopRoutine(ref Coroutine routine)
	{
		if (routine != null)
		{
			StopCoroutine(routine);
			routine = null;
		}
	}

	private void OnDisable()
	{
		StopRoutine(ref tintRoutine);
		StopRoutine(ref emissionRoutine);
		blinkAmount = 0f;
		emission = 0f;
		UpdateData();
	}
}
