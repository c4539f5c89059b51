/*
 * A cinematic move. CineMoveToParam mirrors MoveToParam's constructors but routes to
 * CineMoveToState. That state arrives at once when it has no path or the level cinematic has
 * stopped, and on arrival it reports the action as finished to its character.
 */
using UnityEngine;
using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;

public class CineMoveToParam : MoveToParam
{
    public CineMoveToParam( ICharacterDestination destination ) : base( destination )
    {
        // Replacing stateType sends this param to the cinematic state instead of MoveToState.
        stateType = typeof( CineMoveToState );
    }

    public CineMoveToParam( Vector3 point, NavmeshPoint.SpaceParam space = NavmeshPoint.SpaceParam.WorldSpace ) : this( new NavmeshPoint( point, space ) )
    {
    }

    public CineMoveToParam( AnchorPoint point ) : this( new NavmeshPoint( point.ScreenPosition, NavmeshPoint.SpaceParam.ScreenSpace ) )
    {
    }

    public override string ToString()
    {
        return "Move to " + _destination.ToString();
    }
}

/// <summary>
/// A cinematic version of MoveToState, stops when level cinematic ends.
/// </summary>
public class CineMoveToState : MoveToState
{
    public CineMoveToState() : base() { }

    public override void update( float deltaTime )
    {
        if ( agentPath == null || !Singleton<LevelScheduler>.Instance.IsPlayingCinematic() ) {
            Arrived(); // force arrived if no more valid cinematic.
        } else {
            base.update( deltaTime );
        }
    }

    protected override void Arrived()
    {
        base.Arrived();
        _context.OnActionFinished();
    }
}
