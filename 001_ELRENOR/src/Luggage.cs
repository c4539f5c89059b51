using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece of luggage a customer carries: the model rolled in the level and the one shown in the
/// luggage mini-games, which may differ per mini-game.
/// </summary>
[CreateAssetMenu(menuName = "Luggage")]
public class Luggage : ScriptableObject
{
    [Serializable]
    public class MiniGameModel
    {
        public MiniGame miniGame;
        public GameObject prefab;
    }

    [SerializeField]
    private GameObject prefabIn3D;
    [SerializeField]
    private GameObject miniGamePrefab;
    [Tooltip("Models for given mini-games; the others show the mini-game prefab.")]
    [SerializeField]
    private List<MiniGameModel> miniGameModels = new List<MiniGameModel>();

    public GameObject InstantiateForGameIn3D(Transform parent)
    {
        return Instantiate(prefabIn3D, parent);
    }

    public GameObject InstantiateForMiniGame(Transform parent, MiniGame owner)
    {
        GameObject prefab = miniGamePrefab;
        for (int i = 0; i < miniGameModels.Count; i++)
        {
            if (miniGameModels[i].miniGame == owner)
            {
                prefab = miniGameModels[i].prefab;
                break;
            }
        }
        return Instantiate(prefab, parent);
    }
}
