using UnityEngine.Audio;

namespace ELRENOR
{
    /// <summary>
    /// SFXSingletonPlayer's static calls in the form sfx.StaticPlay(audioMixerGroup).
    /// </summary>
    public static class SFXExtensions
    {
        public static void StaticPlay(this SFX sfx, AudioMixerGroup audioMixerGroup)
        {
            SFXSingletonPlayer.StaticPlay(sfx, audioMixerGroup);
        }
    }
}
