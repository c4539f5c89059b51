/*
 * Sends a heart effect from a station to a customer, at most once per instance and only in play
 * mode. With getHeartFromStation, it finds the station point nearest the character and converts
 * that point and the character's balloon anchor to positions on the hearts canvas. It then pops a
 * heart between the two positions, and when the heart arrives the character's CustomerMoodUI is
 * notified. With chekout, it only marks itself as processed.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.Serialization;
using System;

[System.Serializable]
public class CineMoodClipBehaviour : CharacterPlayableBehaviour
{
    public enum eMoodClipAction
    {
        chekout,
        getHeartFromStation
    }

    private bool hasProcessed;
    public GameObjectByPath sourceStation;

    public eMoodClipAction moodClipAction = eMoodClipAction.chekout;

    public override void OnGraphStart(Playable playable)
    {
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame(playable, info, playerData);

        if (characterBehaviour && Application.isPlaying && !hasProcessed)
        {
            if (moodClipAction == eMoodClipAction.getHeartFromStation)
            {
                // sourceStation.Get() must return an object, because GetComponent runs on the
                // result without a null check.
                Station currStation = sourceStation.Get().GetComponent<Station>();
                if (currStation)
                {
                    // Get the closest point from current position
                    var targetPoint = currStation.customerPoints.NearestWorldPoint(characterBehaviour.transformCached.position);
                    
                    // Conver world position to UI position
                    var stationUIPos = Singleton<PlaneProj>.Instance.WorldToRect(targetPoint.WorldPosition, Singleton<VFXManager>.Instance.heartsVFXCanvas);
                    var customerUIPos = Singleton<PlaneProj>.Instance.WorldToRect(characterBehaviour.Character.GetBalloonAnchorPosition(), Singleton<VFXManager>.Instance.heartsVFXCanvas);

                    Singleton<VFXManager>.Instance.PopHeart(false, stationUIPos, customerUIPos, 1f, false, null, () => { 
                        characterBehaviour.gameObject.GetComponent<CustomerMoodUI>().OnHeartArrivedOnMoodUI(); 
                    });
                }
                else
                {
                    Debug.LogWarning(sourceStation.gameobjectName + "has no Station component");
                }
            }

            // hasProcessed is set even when the station has no Station component, so the warning
            // is logged only once and no retry happens.
            hasProcessed = true;
        }
    }
}
