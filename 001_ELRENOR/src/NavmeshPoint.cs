/*
 * Serves as a character destination that wraps a single AnchorPoint. SetPosition converts the
 * given position from screen, world or navmesh space into screen space through the PlaneProj
 * singleton, then initialises the anchor. Every character asking for its nearest point gets that
 * same anchor.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using ELRENOR;
using Object = System.Object;

[Serializable]
public class NavmeshPoint : ICharacterDestination
{
    protected AnchorPoint point;
    public enum SpaceParam
    {

        ScreenSpace,
        WorldSpace,
        NavmeshSpace
    }

    /// <summary>
    /// Leaves point null until SetPosition is called.
    /// </summary>
    public NavmeshPoint(){ }

    public NavmeshPoint(Vector3 position, SpaceParam fromSpace)
    {        
        SetPosition(position, fromSpace);
    }

    public void SetPosition(Vector3 pos, SpaceParam fromSpace)
    {
        // Each call builds a fresh anchor, replacing the previous one, and points its screen
        // direction straight down, at (0, -1).
        point = new AnchorPoint();
        point.ScreenDirection = new Vector2(0.0f, -1.0f);

        PlaneProj proj = Singleton<PlaneProj>.Instance;
        switch(fromSpace)
        {
            case SpaceParam.ScreenSpace:
                point.Initialize(pos, proj);
                break;

            case SpaceParam.WorldSpace:
                point.Initialize(proj.WorldToScreen(pos), proj);
                break;

            case SpaceParam.NavmeshSpace:
                point.Initialize(proj.NavmeshToScreen(pos), proj);
                break;
        }
    }


    AnchorPoint ICharacterDestination.GetNearestCharacterPoint(CharacterBehaviour character)
    {
        return point;
    }

    public string name
    {
        get { return "nav"; }
    }
}
