/*
 * Serializable resource reference typed to Timeline assets, adding nothing to its generic base.
 */
using ELRENOR;
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class TimelineAssetReference : ResourceReference<TimelineAsset>
{
}
