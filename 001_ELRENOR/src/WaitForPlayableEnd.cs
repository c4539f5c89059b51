/*
 * Starts a PlayableDirector on an asset and keeps waiting while its time is above 0. Because time
 * may still be 0 right after Play, callers wait for it to advance first.
 */
using UnityEngine;
using UnityEngine.Playables;

public class WaitForPlayableEnd : CustomYieldInstruction
{
    private readonly PlayableDirector playableDirector;

    public WaitForPlayableEnd(PlayableDirector director, PlayableAsset playThis)
    {
        playableDirector = director;
        playableDirector.playableAsset = playThis;
        
        var ctrl = director.GetComponent<DirectorController>();
        if (ctrl)
            ctrl.RebindTracks();
        
        playableDirector.Play();
    }
    
    public override bool keepWaiting
    {
        get { return playableDirector.time > 0; }
    }
}
