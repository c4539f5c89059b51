/*
 * Inspector data for the luggage station; Charlie waits CharlieAbsenceTime before returning to the
 * hero points.
 */
using System.Collections.Generic;
using UnityEngine;

public class LuggageStationParameters : StationParameters
{
    [Header("Luggate Station")]
    public AnimationClip LuggageAnimation;
    public TimedAnimation LeaveLuggageAnimation;
    public List<GameObject> LuggagePrefabs;
    public Vector3 ShiftLuggage;
    public int CharlieAbsenceTime;
}
