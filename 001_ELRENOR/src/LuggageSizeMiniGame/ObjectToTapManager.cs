/*
 * Keeps the first count tap objects and hides the rest, with count raised to at least 1. For
 * example, five objects and count 3 hide indices 4 and 3 and return 0 to 2.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LuggageSizeMiniGame
{
    public class ObjectToTapManager : MonoBehaviour
    {
        public ObjectToTap[] objectsToTap;

        public List<ObjectToTap> SetObjectCount(int count)
        {
            List<ObjectToTap> objectToTaps = new List<ObjectToTap>();
            if (count < 1)
            {
                count = 1;
            }

            if (count >= objectsToTap.Length)
            {
                objectToTaps.AddRange(objectsToTap);
                return objectToTaps;
            }

            var itr = objectsToTap.Length;
            while (--itr >= count)
            {
                objectsToTap[itr].Hide();
            }

            for (int i = 0; i < count; i++)
            {
                objectToTaps.Add(objectsToTap[i]);
            }
            return objectToTaps;
        }
    }
}
