/*
 * Parameter for MoveToState holding an ICharacterDestination. The point and anchor constructors
 * wrap their input in a NavmeshPoint, and anchors use their screen position in screen space.
 */
using UnityEngine;
using UnityEngine.AI;

using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;

public class MoveToParam : ParamForState<MoveToState>
{
    /// <summary>
    /// Readonly, so the destination cannot change after construction.
    /// </summary>
    public readonly ICharacterDestination _destination;

    public MoveToParam( ICharacterDestination destination ) : base()
    {
        this._destination = destination;

    }

    public MoveToParam( Vector3 point, NavmeshPoint.SpaceParam space = NavmeshPoint.SpaceParam.WorldSpace ) : this( new NavmeshPoint(point, space) )
    {
    }

    public MoveToParam( AnchorPoint point ) : this( new NavmeshPoint( point.ScreenPosition, NavmeshPoint.SpaceParam.ScreenSpace ) )
    {
    }

    public override string ToString()
    {
        return "Move to " + _destination.ToString();
    }
}
