using ELRENOR;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Plays a click sound whenever the Button on the same object is clicked. Subclasses pick the
/// sound and the mixer group.
/// </summary>
public class GenericButton : MonoBehaviour
{
	[Tooltip("Plays instead of the shared click sound when set.")]
	public SFX overrideGenericSFX;

	protected virtual void Awake()
	{
		Button button = GetComponent<Button>();
		if (button)
		{
			button.onClick.AddListener(PlayClickSFX);
		}
	}

	protected void PlayClickSFX()
	{
		SFXSingletonPlayer.StaticPlay(GetSFX(), GetAMG());
	}

	protected virtual SFX GetSFX()
	{
		return overrideGenericSFX;
	}

	protected virtual AudioMixerGroup GetAMG()
	{
		return null;
	}
}
