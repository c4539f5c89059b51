/*
 * Clip data for the cinematic camera controller: a target position, a zoom factor and a scene
 * index. GetPosition shifts the position right by the scene index times the current composition's
 * location spacing, returning zero when no director or composition is found.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CineCameraControllerBehaviour : PlayableBehaviour
{
    public Vector2 position;
    public float zoomFactor = 1;
    public int sceneIndex;
    public Vector2 GetPosition()
    {
        if (!CineDirector)
        {
            return Vector2.zero;
        }
	
        CinematicComposition composition = CineDirector.CurrentCinematicComposition();
        if (composition == null)
        {
            return Vector2.zero;
        }
        // E.g. position (2,1), spacing 20 and sceneIndex 3 give (62,1).
        return position + composition.spacingBetweenLocations * sceneIndex * Vector2.right;
    }

    private CineDirectorController _cineDirector;
    public CineDirectorController CineDirector
    {
        get
        {
            // Found by scene search and cached; searched again once the cached one is destroyed.
            if (!_cineDirector)
            {
                _cineDirector = UnityEngine.Object.FindObjectOfType<CineDirectorController>();
            }
            return _cineDirector;
        }
    }
    //Called when the owning graph starts playing
    public override void OnGraphStart(Playable playable)
    {

    }


}
