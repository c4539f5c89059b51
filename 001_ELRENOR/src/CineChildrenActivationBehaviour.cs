/*
 * Sets the active state of the bound transform's children from a per-child list of booleans, each
 * frame while the clip plays. The first frame stores the transform so that a later cinematic skip
 * can deactivate those same children. After a skip, frames no longer change anything.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CineChildrenActivationBehaviour : PlayableBehaviour
{
    public List<bool> childrenActivation;
    public Transform theTransform;
    /// <summary>
    /// Set by a skip. It stops ProcessFrame from reactivating children after the skip has turned
    /// them off.
    /// </summary>
    bool hasSkipped = false;

    public override void OnGraphStart (Playable playable)
    {
        GameEventSystem.Events.cinematicSkipped.AddListener (OnCinematicSkipped, this);
    }

    public override void OnGraphStop (Playable playable)
    {
        GameEventSystem.UnregisterFromAllEvents (this);
    }


    /// <summary>
    /// Deactivates only the children that have a flag in the list. For example, with 5 children and
    /// 3 flags, children 0 to 2 are turned off and children 3 and 4 are left alone.
    /// </summary>
    void OnCinematicSkipped ()
    {
        if (theTransform)
        {
            int numChildren = theTransform != null ? theTransform.childCount : 0;
            int lastToCheck = Math.Min (numChildren, childrenActivation.Count);
            for (int i = 0; i < lastToCheck; i++)
            {
                theTransform.GetChild (i).gameObject.SetActive (false);
            }

            hasSkipped = true;
        }
    }

    /// <summary>
    /// The bound Transform arrives as playerData. Child i gets childrenActivation[i], and any
    /// children beyond the shorter of the two counts keep their current state.
    /// </summary>
    public override void ProcessFrame (Playable playable, FrameData info, object playerData)
    {
        // Once skipped, the clip stops applying its flags, so the deactivation done by the skip
        // stays in place.
        if (hasSkipped)
        {
            return;
        }

        // we save the locator for the skip case
        theTransform = playerData as Transform;


        int numChildren = theTransform != null ? theTransform.childCount : 0;
        int lastToCheck = Math.Min (numChildren, childrenActivation.Count);
        for (int i = 0; i < lastToCheck; i++)
        {
            theTransform.GetChild (i).gameObject.SetActive (childrenActivation [i]);
        }

        base.ProcessFrame (playable, info, playerData);
    }
}
