using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// Base of the project's timeline tracks. DirectorController finds the scene object named after
/// the track's group and hands it to Bind, which binds the track to the first component of the
/// track's binding type on that object or its children (to the object itself for GameObject
/// tracks and for tracks without a binding type).
/// </summary>
public abstract class CustomTrack : TrackAsset
{
    public virtual void Bind(GameObject objectToBind, PlayableDirector director)
    {
        object[] bindingTypes = GetType().GetCustomAttributes(typeof(TrackBindingTypeAttribute), true);
        Type bindingType = bindingTypes.Length > 0 ? ((TrackBindingTypeAttribute)bindingTypes[0]).type : null;

        if (bindingType == null || bindingType == typeof(GameObject))
        {
            director.SetGenericBinding(this, objectToBind);
            return;
        }

        Component binding = objectToBind.GetComponentInChildren(bindingType, true);
        if (binding == null)
        {
            Debug.LogError("Track '" + name + "' found no " + bindingType.Name + " on '" + objectToBind.name + "'");
            return;
        }

        director.SetGenericBinding(this, binding);
    }
}
