/*
 * Hides its Canvas while the game is paused and shows it again on resume. It listens to
 * pauseChanged under this object's event context, and it fetches the Canvas component lazily and
 * caches it.
 */
using ELRENOR;
using UnityEngine;

public class HeartVFXCanvas : ELRENORMono
{
    private Canvas _canvas;
    public Canvas Canvas
    {
        get
        {
            if (_canvas == null)
            {
                _canvas = GetComponent<Canvas>();
            }

            return _canvas;
        }
    }
    public void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            EventHolder e = GameEventSystem.Events;
            e.pauseChanged.AddListener(OnPauseChanged);
        }
    }

    private void OnPauseChanged(bool arg0)
    {
        Canvas.enabled = !arg0;
    }
}
