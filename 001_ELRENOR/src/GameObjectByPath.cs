using System;
using UnityEngine;

/// <summary>
/// A scene object named in a timeline clip, which cannot reference scene objects directly. The
/// name may be a hierarchy path ("Parent/Child"); Get finds the object each time it is called,
/// active objects only, and returns null when none matches.
/// </summary>
[Serializable]
public class GameObjectByPath
{
    public string gameobjectName;

    public GameObject Get()
    {
        if (string.IsNullOrEmpty(gameobjectName))
            return null;

        return GameObject.Find(gameobjectName);
    }
}
