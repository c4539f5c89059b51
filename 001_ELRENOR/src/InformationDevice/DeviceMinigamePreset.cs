/*
 * Builds the flights shown by the information-device minigame. ChooseDestinations picks
 * displayCount distinct entries at random from DestinationChoices. Each entry's destination and
 * boarding time are resolved by token through two Selector instances. Entries that share a token
 * get the same value, and different tokens get different values drawn without repetition. The
 * resolved entries are written back into DestinationChoices, and copies are returned in pick
 * order.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

namespace InformationDevice
{
    public class DeviceMinigamePreset : MiniGamePreset
    {
        public int displayCount = 4;
        /// <summary>
        /// Serialized but hidden from the inspector. Each entry supplies the tokens that resolve to
        /// a real destination and time.
        /// </summary>
        [HideInInspector, SerializeField] public List<PossibleFlight> DestinationChoices;
        [Range(0f, 1f)]
        public float timeLostPerMistake = 0.05f;
        /// <summary>
        /// Given in milliseconds. ShowButtons divides it by 1000, so 100 means 0.1 s between
        /// buttons.
        /// </summary>
        public int showButtonDelay = 100;

        /// <summary>
        /// Maps each token to the value given to it. It also keeps a pool of values not yet given
        /// to any token.
        /// </summary>
        private class Selector<T> : Dictionary<char, T>
        {
            private int count;
            private List<T> selectables;

            public Selector(IEnumerable<T> array)
            {
                selectables = new List<T>(array);
                // The first count entries of selectables are the values still free to assign.
                count       = selectables.Count;
            }

            /// <summary>
            /// Returns the value already bound to the token if there is one. Otherwise it draws a
            /// random free value, moves the last free value into that slot and shrinks count, so no
            /// value serves two tokens. Example: with pool [A,B,C] and count 3, index 0 returns A,
            /// then C moves into slot 0, the free part becomes [C,B] and count is 2.
            /// </summary>
            public T PickOne(char token)
            {
                // The pool check comes before the token lookup, so once the pool is empty even a
                // known token throws.
                if (count == 0)
                {
                    throw new Exception("Out of Selectable");
                }

                if (TryGetValue(token, out var selected))
                {
                    return selected;
                }

                var index = UnityEngine.Random.Range(0, count);
                selected  = selectables[index];
                count--;
                selectables[index] = selectables[count];
                Add(token, selected);
                return selected;
            }
        }

        /// <summary>
        /// Works on the caller's struct by ref, so the chosen values land in the caller's copy.
        /// </summary>
        private void PickDestinationAndTime(ref PossibleFlight flight, Selector<Destination> destinationSelector, Selector<BoardTime> boardTimeSelector)
        {
            flight.selectedDestination = destinationSelector.PickOne(flight.destinationToken);
            flight.selectedBoardTime   = boardTimeSelector.PickOne(flight.timeToken);
        }
        
        public List<PossibleFlight> ChooseDestinations(Destination[] destinations, BoardTime[] boardTimes)
        {
            // Each source needs at least displayCount entries. This guarantees distinct picks from
            // DestinationChoices and enough values for up to displayCount distinct tokens.
            if (DestinationChoices.Count < displayCount)
            {
                throw new Exception($"Not enough destination choices to select from ({DestinationChoices.Count} < {displayCount})");    
            }
            if (destinations.Length < displayCount)
            {
                throw new Exception($"Not enough actual destinations to select from in game window ({destinations.Length} < {displayCount})");    
            }
            if (boardTimes.Length < displayCount)
            {
                throw new Exception($"Not enough actual boarding times to select from in game window ({boardTimes.Length} < {displayCount})");    
            }

            Selector<Destination> destinationSelector = new Selector<Destination>(destinations);
            Selector<BoardTime>     timeSelector       = new Selector<BoardTime>(boardTimes);
            List<PossibleFlight>      usedFlights        = new List<PossibleFlight>();
            List<int>                 pickedFlights      = new List<int>();

            for (int i = 0; i < displayCount; i++)
            {
                // Starts at a random index, then steps forward to the next unpicked index,
                // wrapping at the end. Example: with Count 5 and {2,3} already picked, a roll of 2
                // goes to 3 and then settles on 4. The loop ends because fewer than Count indices
                // are picked.
                int pickIndex = UnityEngine.Random.Range(0, DestinationChoices.Count);
                while (pickedFlights.Contains(pickIndex))
                {
                    pickIndex++;
                    if (pickIndex >= DestinationChoices.Count)
                    {
                        pickIndex = 0;
                    }
                }
                pickedFlights.Add(pickIndex);
                
                var chosenDestination = DestinationChoices[pickIndex];
                // The list indexer returns a copy of the struct, so the copy is filled by ref and
                // then stored back.
                PickDestinationAndTime(ref chosenDestination, destinationSelector, timeSelector);
                DestinationChoices[pickIndex] = chosenDestination;

                usedFlights.Add(DestinationChoices[pickIndex]);
            }
            
            return usedFlights;
        }
    }
}
