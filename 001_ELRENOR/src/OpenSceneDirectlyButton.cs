/*
 * Button handler that starts the level described by the assigned balancing asset.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenSceneDirectlyButton : MonoBehaviour
{
    [SerializeField] private LevelBalancing balancing;

    public void OpenScene()
    {
        LevelsManifest.StartLevel(balancing);
    }
}
