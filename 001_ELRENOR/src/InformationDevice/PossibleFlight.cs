/*
 * Links a flight's serialized destination and time tokens to the Destination and BoardTime chosen
 * for them at runtime.
 */
using UnityEngine;

namespace InformationDevice
{
    [System.Serializable]
    public struct PossibleFlight
    {
        /// <summary>
        /// Flights that share a token resolve to the same destination; the same holds for timeToken
        /// and the boarding time.
        /// </summary>
        public char destinationToken;
        public char timeToken;

        public Destination selectedDestination { get; set; }
        public BoardTime   selectedBoardTime   { get; set; }
        
        public override string ToString()
        {
            return $"destination {destinationToken} ({selectedDestination.name}) time {timeToken} ({selectedBoardTime.timeText})";
        }
    }
}
