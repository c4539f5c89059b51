/*
 * Adapts the generic pool to AudioSource: created sources get playOnAwake off, each spawn resets
 * loop, volume, pitch, pan and time to defaults, and despawn or deactivation stops playback and
 * clears the clip.
 */
using UnityEngine;

namespace ELRENOR
{
public class AudioSourcePool : AbstractBehaviourPool<AudioSource>
{
    public override void InitWithSize(int size, Transform theParentTransform)
    {
        base.InitWithSize(size, theParentTransform);
    }

    protected override AudioSource CreateObject()
    {
        AudioSource newAudioSource = base.CreateObject();
        newAudioSource.playOnAwake = false;
        return newAudioSource;
    }

    protected override void OnObjectSpawned(AudioSource theObject)
    {
        theObject.loop = false;
        theObject.volume = 1;
        theObject.pitch = 1;
        theObject.panStereo = 0;
        theObject.time = 0;
    }

    protected override void OnObjectDespawned(AudioSource theObject)
    {
        // A source that was already destroyed compares as null in Unity, so its cleanup is
        // skipped.
        if(!theObject) {
            return;
        }
        theObject.Stop();
        theObject.clip = null;
    }

    protected override void OnObjectDeactivated(AudioSource theObject)
    {
        OnObjectDespawned(theObject);
    }
}
}
