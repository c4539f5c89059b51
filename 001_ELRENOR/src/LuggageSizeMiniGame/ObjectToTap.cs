/*
 * A tappable part of the luggage. Tap raises onTap with itself, or does nothing when unsubscribed,
 * and Hide deactivates it and its linked objects.
 */
using System;
using ELRENOR;
using UnityEngine;

namespace LuggageSizeMiniGame
{
    public class ObjectToTap : MonoBehaviour
    {
        public event Action<ObjectToTap> onTap;
        public GameObject[] linkedObjects;

        public void Hide()
        {
            for (int i = 0; i < linkedObjects.Length; i++)
            {
                linkedObjects[i].SetActive(false);
            }

            gameObject.SetActive(false);
        }

        public void Tap()
        {
            onTap?.Invoke(this);
        }

    }
}
