/*
 * Button that plays its override click sound when set, else the shared click sound, through the
 * world-map mixer group.
 */
using ELRENOR;
using UnityEngine.Audio;

public class TakeOffGenericButton : GenericButton
{
	protected override SFX GetSFX()
	{
		return overrideGenericSFX != null ? overrideGenericSFX : ScriptableObjectSingleton<GameParameters>.Instance.genericButtonClickedSFX;
	}

	protected override AudioMixerGroup GetAMG()
	{
		return ScriptableObjectSingleton<GameParameters>.Instance.worldMapAMG;
	}
}
