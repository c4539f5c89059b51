/*
 * Holds one track's settings: an optional intro clip, a main clip, output mixer group, loop flag,
 * and pan, volume and pitch.
 */
using UnityEngine;
using System;
using UnityEngine.Audio;

namespace ELRENOR
{
public class Music : ScriptableObject {

    public AudioClip        intro;
    public AudioClip        main;

    [Space(6)]
    public AudioMixerGroup  audioMixerGroup;

    [Space(6)]
    public bool loop;

    [Range(-1.0f, 1.0f)]    public float panStereo = 0;

    [Range(0.0f, 1.0f)]     public float volume = 1.0f;
    [Range(0.05f, 10f)]     public float pitch = 1.0f;
}
}
