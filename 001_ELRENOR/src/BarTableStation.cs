/*
 * Chooses where a character stands at a bar table. The hero goes to whichever hero point is
 * nearest on the navmesh, while any other character always takes the first customer point. A
 * missing or empty point array throws an exception naming the station.
 */
using System;
using UnityEngine;

public class BarTableStation : Station
{
    public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
    {
        if (character is Hero)
        {
            if (heroPoints != null && heroPoints.Length > 0)
            {
                return heroPoints.NearestNavmeshPoint(character);
            }
            else
            {
                throw new System.NullReferenceException("No heroPoints defined at Station '" + name + "'");
            }
        }
        else
        {
            if (customerPoints != null && customerPoints.Length > 0)
            {
                return customerPoints[0];
            }
            else
            {
                throw new System.NullReferenceException("No customerPoints defined at Station '" + name + "'");
            }
        }
    }
}
