/*
 * On the first enable, raises the mouseFound event with carlFakeGame, and the found flag stops
 * later enables from repeating it.
 */
using ELRENOR;
using UnityEngine;

public class CarlTutorialScript : MonoBehaviour
{
    [SerializeField] private FindTheMouseGame carlFakeGame;
    private bool found;
    private void OnEnable()
    {
        if (!found)
        {
            GameEventSystem.Events.mouseFound.Invoke(carlFakeGame);
            found = true;
        }
    }
}
