/*
 * Plain data record of per-build settings for background, splash screens, languages, title text
 * and feature switches, with no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable lets Unity's serializer read and write these public fields.
/// </summary>
[Serializable]
public class ConfigBuildObject
{
    public string backgroundType;

    public Color backgroundColor;

    public string backgroundSprite;

    public bool isTapToSkip;

    public List<SplashContainer> splashContainer;

    public List<string> supportedLanguages;

    public string gameTitle;

    public string copyrightNotice;

    public bool isDisableSDKs;

    public bool isDisableExternalLinks;

    public bool isDisableSteam;

    public bool isCollectorsEdition;

    public bool EnableDebugLogging;
}
