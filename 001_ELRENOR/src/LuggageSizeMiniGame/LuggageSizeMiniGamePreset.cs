/*
 * Settings for the luggage size mini game: the ranges a random starting angle is drawn from, and
 * how many tap objects stay active.
 */
using System;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.UI;

namespace LuggageSizeMiniGame
{
    public class LuggageSizeMiniGamePreset : MiniGamePreset
    {
        [SerializeField]
        [MinMaxRange(-360,360)]
        public MinMaxRange[] rotationRanges;
        
        [SerializeField]
        [Range(1,3)]
        public int buttonCount = 3;
    }
}
