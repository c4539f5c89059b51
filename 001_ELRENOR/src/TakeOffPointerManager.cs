/*
 * Extends PointerManager with named take-off blockers stored as bit flags from 1 << 4 upward. It
 * blocks for Loading when a level finishes or a loading screen is requested to open, and unblocks
 * when the loading screen is asked to close. GetBlockerList appends the name of each set flag to
 * the base list.
 */
using UnityEngine;
using ELRENOR;
using System;

public class TakeOffPointerManager : PointerManager
{
    [Flags]
    public enum eTakeOffBlockedBy  
    {
        Shop = 1 << 4,
        Cinematic = 1 << 5,
        Loading = 1 << 6,
        Challenge = 1 << 7,
    }

    protected override void Awake()
    {
        base.Awake();
        using (GameEventSystem.Context(this))
        {
            EventHolder e = GameEventSystem.Events;
            e.levelFinished.AddListener(BlockForLoading);
            e.requestOpenLoadingScreen.AddListener(BlockForLoading);
            e.requestCloseLoadingScreen.AddListener(UnblockForLoading);
        }
    }

    private void BlockForLoading()
    {
        BlockFor((int) eTakeOffBlockedBy.Loading);
    }
    private void UnblockForLoading()
    {
        UnblockFor((int) eTakeOffBlockedBy.Loading);
    }

    protected override string GetBlockerList()
    {
        string compiledString = base.GetBlockerList();
        // Enum.GetValues walks each declared flag in ascending value order. For example, with Shop
        // and Loading both set, the result is the base string followed by " Shop Loading".
        foreach (eTakeOffBlockedBy val in Enum.GetValues(typeof(eTakeOffBlockedBy)))
        {
            if (IsBlockedBy((int) val))
            {
                compiledString += " " + val.ToString();
            }
        }

        return compiledString;
    }
}
