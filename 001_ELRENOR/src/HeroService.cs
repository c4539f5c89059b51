/*
 * A hero service that may carry a minigame in resultGame and a sprite for the customer balloon.
 * Its maximum mood gain comes from the game when a game prefab is set, and from the global
 * basic-service value otherwise. It can be provided in every level.
 */
using System;
using ELRENOR;
using UnityEngine;
using Random = System.Random;

public class HeroService : Service
{
    [SerializeField] public TimedAnimation heroTimedAnimation;

    [Space(6)]
    public StartGame resultGame;

    [Space(6)]
    public Sprite BalloonSprite;

    [Tooltip("SFX played when the Hero gives to the Customer their request.")]
    public SFX onDeliveredSFX;

    public ServiceResult result
    {
        get { return resultGame; }
    }

    public override Sprite GetBalloonSprite()
    {
        return BalloonSprite;
    }

    public virtual void SetBalloonSprite(Sprite sprite)
    {
        BalloonSprite = sprite;
    }

    /// <summary>
    /// True only when resultGame exists and has a gamePrefab assigned.
    /// </summary>
    public bool HasGame()
    {
        if (resultGame == null)
        {
            return false;
        }

        return resultGame.gamePrefab != null;
    }

    public override int GetMaxMoodGain()
    {
        return HasGame() ? resultGame.GetMaxMoodGain() : ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForBasicService;
    }

    public override bool CanBeProvidedInLevel(LevelBalancing levelBalancing)
    {
        return true;
    }
}
