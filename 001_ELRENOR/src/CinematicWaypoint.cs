using ELRENOR;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Empty marker type derived from ELRENORMono.
/// </summary>
public class CinematicWaypoint : ELRENORMono
{
}
