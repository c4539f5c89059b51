/*
 * Binds a timeline's tracks to scene objects and skips cinematics, on a GameObject that also
 * carries a PlayableDirector. RebindTracks walks the timeline's output tracks and looks for a
 * scene object named after each track's parent. It then binds that object in a way that depends on
 * the kind of track. The Director and Hero properties look their objects up on first use and cache
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Events;
using ELRENOR;
using UnityEngine.Playables;


[RequireComponent(typeof(PlayableDirector))]
public abstract class DirectorController : ELRENORMono
{
	[SerializeField]
	public bool startAnimationOnCurrentTime;
	protected readonly ELRENOR.SavedFloat editorTimelineInitialTime = new ELRENOR.SavedFloat("editorTimelineInitialTime", 0);
	private Dictionary<string, GameObject> trackBindings = null;

	[SerializeField]
	protected LevelComposition _levelComposition;
	public LevelComposition levelComposition {
		get {
			return _levelComposition;
		}
	}

	PlayableDirector _director;
	public PlayableDirector Director {
		get {
			if (!_director)
				_director = GetComponent<PlayableDirector> ();
			return _director;
		}
	}

	Hero _hero;
	public Hero Hero {
		get {
			if (_hero == null) 
			{
				// FindObjectsOfTypeAll also returns inactive objects. The scan runs from the last
				// entry and keeps the first one that Unity does not report as destroyed, so the
				// result stays null until such a Hero exists.
				var heroes = Resources.FindObjectsOfTypeAll<Hero> ();
				for (int i = heroes.Length; --i >= 0;) 
				{
					Hero hero = heroes[i];
					if (!hero)
						continue;
					_hero = hero;
					break;
				}
			}
			return _hero;
		}
	}

	public bool skipped = false;

	protected virtual void SkipCinematic() {
		skipped = true;
		TimelineAsset timeline = Director.playableAsset as TimelineAsset;
		// Jumps to two frames before the end at the timeline's frame rate, e.g. 2/30 ≈ 0.067 s at
		// 30 fps, so the final frames still play. The asset must be a TimelineAsset.
		Director.time = Director.duration - (2f / timeline.editorSettings.fps);

		if (Director.state == PlayState.Paused)
			Director.Play ();
	}

	public void RebindTracks()
	{
		TimelineAsset timeline = Director.playableAsset as TimelineAsset;
		if (timeline == null)
			return;

		// Rebuilt on each call. Within one pass, tracks whose parents share a name reuse the
		// object found for the first of them.
		trackBindings = new Dictionary<string, GameObject>();
		foreach (var track in timeline.GetOutputTracks())  
		{
			if (track is TimelineMusicTrack)
				continue;
			
			GameObject trackGo;
			if (trackBindings.TryGetValue(track.parent.name, out trackGo) && trackGo == null) {
				Debug.LogWarning ("Found an old object for " + track.parent.name + " in dictionnary");
			}
			if (trackGo == null) {
				trackGo = GameObject.Find(track.parent.name);

				// Object I'm looking for is not the object I found, Unity is lying
				if (trackGo != null && trackGo.name != track.parent.name) 
				{
					Debug.LogError("What ? looking for " + track.parent.name + " found " + trackGo.name + " UR KIDDIN UNITY ?");
				}
				if (trackGo != null)
					trackBindings.Add (track.parent.name, trackGo);
			}
			if (trackGo == null) {
				Debug.LogError("Director controller couldn't find an object named '" + track.parent.name + "'");
				continue;
			}
			
			// Custom tracks bind themselves. Animation tracks bind to the GameObject of the first
			// Animator under the object and stay unbound if there is none. Other track kinds get
			// no binding.
			CustomTrack theTrack = track as CustomTrack;
			if (theTrack) 
			{
				theTrack.Bind(trackGo, Director);
			}
			else if (track is AnimationTrack)
			{
				Animator anim = trackGo.GetComponentInChildren<Animator>();
				if (anim == null)
					continue;
				Director.SetGenericBinding(track, anim.gameObject);
			}
			else if (track is ActivationTrack)
			{
				Director.SetGenericBinding(track, trackGo);
			}
		}
	}
}
