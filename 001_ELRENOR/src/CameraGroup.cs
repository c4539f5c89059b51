/*
 * Drives a set of cameras as one rig: it sets their orthographic size and position from the
 * screen's aspect ratio, applies zoom relative to that base size, and fades a full-screen mask
 * image to and from black. Base size and offset are reapplied on enable, at shift start and on
 * demand. Fades run on game events once the intro or loading ends, and a flag drops new fade
 * requests until the running one's duration has elapsed.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CameraGroup : Singleton<CameraGroup>
{
    /// <summary>
    /// Both setters below give every camera in this array the same orthographic size.
    /// </summary>
    [SerializeField] private Camera[] cameras;

    /// <summary>
    /// Base size that SetZoom divides; SetZoom never changes it, so repeated zooms don't compound.
    /// </summary>
    private float orthographicSize;
    /// <summary>
    /// -1 means no zoom applied since the base size was last set, so the next SetZoom is not
    /// skipped by its equality check.
    /// </summary>
    private float previousZoomFactor = -1;
    [SerializeField] private Image cameraMask;
    
    public Transform OverlayDaialogAnchorLeft;
    public Transform OverlayDaialogAnchorRight;

    private void OnEnable()
    {
        // Listeners added here are removed by UnregisterFromAllEvents(this) in OnDisable, so each
        // enable must pair with a disable.
        ResetBaseOrthographicSizeAndZoom();
        
        GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
        GameEventSystem.Events.requestCloseLoadingScreen.AddListener(OnCloseLoadingScreen, this);
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.introFinished.AddListener(FadeCameraIn);
        }
    }

    private void FadeCameraIn()
    {
        // No fade-in while the cinematic scene loader reports Pause.
        if (InGameCinematicSceneLoader.Instance.Pause)
        {
            return;
        }
        
        FadeCamera(false, 1);
    }

    private void OnCloseLoadingScreen()
    {
        StartCoroutine(WaitCloseSceneLoading());
    }

    System.Collections.IEnumerator WaitCloseSceneLoading()
    {
        yield return new WaitForEndOfFrame();
        FadeCamera(false, 0.5f);
    }
    
    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
    
    public void FadeCamera(bool toBlack, float time = 0.5f)
    {
        // A call made while a fade is running is dropped, not queued.
        if(fading)
            return;
        
        StartCoroutine(FadingTimer(time));
        void FadeFunc(float a)
        {
            SetCamera(new Color(0, 0, 0, a));
        }
        var start = toBlack ? 0 : 1;
        var target = toBlack ? 1 : 0;
        // The mask is black with the tweened alpha, e.g. toBlack true with time 1 goes from alpha
        // 0 to 1 over one second.
        LeanTween.value(gameObject, (float a) => FadeFunc(a), start, target, time);
    }

    private bool fading = false;
    /// <summary>
    /// Clears the flag on its own timer of the same length, separately from the tween finishing.
    /// </summary>
    private System.Collections.IEnumerator FadingTimer(float time)
    {
        fading = true;
        yield return new WaitForSeconds(time);
        fading = false;
    }

    void OnStartOfShift(LevelComposition arg0)
    {
        ResetBaseOrthographicSizeAndZoom();
    }

    public void ResetBaseOrthographicSizeAndZoom()
    {
        // E.g. 1920x1080 gives about 1.78, and the entry nearest that ratio supplies both the base
        // zoom and the position offset.
        var ratio = (float)Screen.width / Screen.height;
        Vector2 offset = ScriptableObjectSingleton<ApplicationParameters>.Instance.NearestRatio(ratio).cameraPositionOffset;
        orthographicSize = ScriptableObjectSingleton<ApplicationParameters>.Instance.NearestRatio(ratio).cameraZoom;
        SetOrthographicSize(orthographicSize);
        SetPosition(Vector2.zero + offset);
    }

    public void SetZoom(float zoomFactor, bool allowRetry = true)
    {
        if (zoomFactor.IsZero() || orthographicSize.IsZero())
        {
            // Tries one reset from the screen ratio and then calls itself with retry off, so it
            // cannot recurse more than once.
            if (allowRetry)
            {
                ResetBaseOrthographicSizeAndZoom();
                SetZoom(zoomFactor, false);
                return;
            }
            Debug.LogError("Trying to set orthographic size to zero");
            return;
        }
        if (zoomFactor == previousZoomFactor)
        {
            return;
        }
        previousZoomFactor = zoomFactor;
        // Zoom divides the base size: base 5 with factor 2 gives 2.5, a closer view.
        zoomFactor = 1 / zoomFactor;
        
        foreach (Camera camera in cameras)
        {
            camera.orthographicSize = orthographicSize * zoomFactor;
        }
    }

    public void SetPosition(Vector2 position)
    {
        // Only x and y move; the rig keeps its current z.
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public void ResetAfter(float time)
    {
        Invoke(nameof(ResetBaseOrthographicSizeAndZoom), time);
    }
    
    public void SetOrthographicSize(float wantedSize)
    {
        if (wantedSize.IsZero())
        {
            Debug.LogError("Trying to set orthographic size to zero");
            return;
        }
        orthographicSize = wantedSize;
        previousZoomFactor = -1;
        foreach (Camera camera in cameras)
        {
            camera.orthographicSize = orthographicSize;
        }
    }

    public void SetCamera(Color color)
    {
        if(cameraMask)
            cameraMask.color = color;
        else Debug.LogWarning("Missing camera mask!");
    }
}
