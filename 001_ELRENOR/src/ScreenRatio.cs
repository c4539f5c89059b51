/*
 * Tracks the screen's aspect ratio once a level has loaded and adapts the view to it. Each level
 * load starts a polling coroutine. When the ratio moves by more than 0.01, the coroutine picks the
 * nearest preset from ApplicationParameters and applies it. Applying a preset swaps the bar popup
 * if the preset uses a different bar prefab, sets the camera zoom, refreshes PlaneProj positions
 * and raises ratioChanged. On each shift start and each ratio change, LevelScheduler's bar and
 * office flags are also set from the loaded scene names.
 */
using System.Collections;
using System.Linq;
using ELRENOR;
using UnityEngine;

public class ScreenRatio : ELRENORMono
{
    /// <summary>
    /// Starts at -1, so the first poll always counts as a change and applies a preset.
    /// </summary>
    private float previousScreenRatio = -1;
    private GameBarUI currentBarPrefab;

    public static ApplicationParameters.sScreenRatio CurrentRatio;

    private float screenRatio;
    private GameBarUI currentBar;

    private const float updateTime = 0.3f;
    
    private CameraGroup _cameraGroup;

    public CameraGroup CameraGroup
    {
        get
        {
            if (_cameraGroup == null)
            {
                _cameraGroup = PlaneProj.GetMainCamera().gameObject.GetComponent<CameraGroup>();
            }
            return _cameraGroup;
        }
    }

    protected void Awake()
    {
        GameEventSystem.Events.levelLoaded.AddListener((lc =>
        {
            StartCoroutine(CheckRatioChange());
        }), this);
        GameEventSystem.Events.startOfShift.AddListener((lc =>
        {
            LocationChecker();
        }), this);
    }

    public void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public override IEnumerator Init()
    {
        screenRatio = (float) Screen.width / Screen.height;
        yield break;
    }
    
    private IEnumerator CheckRatioChange()
    {
        while (true) // will be stopped on destruction
        {
            // Keep Track of the screen ratio
            screenRatio = (float) Screen.width / Screen.height;
            // Example: 1920x1080 gives 1.778, and turning the screen to 1080x1920 gives 0.5625,
            // far beyond 0.01, so a preset is reapplied.
            if (System.Math.Abs(previousScreenRatio - screenRatio) > 0.01f)
            {
                previousScreenRatio = screenRatio;
                var ratio = ScriptableObjectSingleton<ApplicationParameters>.Instance.NearestRatio(screenRatio);
                OnRatioChange(ratio);
            }

            yield return new WaitForSeconds(updateTime);
        }
    }
    
    // Checks whether we are at the bar or at the office
    void LocationChecker(LevelComposition comp = null)
    {
        // Both flags are cleared first and the bar scene is checked before the office, so at most
        // one flag ends up set.
        Singleton<LevelScheduler>.Instance.IsBar = false;
        Singleton<LevelScheduler>.Instance.IsOffice = false;

        if (CheckScene("EAA_MVP_Bar"))
        {
            Singleton<LevelScheduler>.Instance.IsBar = true;
        }
        else if (CheckScene("Office"))
        {
            Singleton<LevelScheduler>.Instance.IsOffice = true;
        }
    }

    private void OnRatioChange(ApplicationParameters.sScreenRatio newRatio)
    {
        LocationChecker();
        if (newRatio.barPrefab != currentBarPrefab)
        {
            if (currentBar != null)
            {
                currentBar.ForceClose();
            }
            currentBarPrefab = newRatio.barPrefab;
            currentBar = PopupManager.PopWindow<GameBarUI>(currentBarPrefab, false,false);
        }

        CameraGroup.SetOrthographicSize(newRatio.cameraZoom);
        // Let's also let the projection know
        PlaneProj.Instance.Setup();
        PlaneProj.Instance.SetAllPositions();
        // CurrentRatio is assigned after the event, so ratioChanged listeners still read the
        // previous preset.
        ELRENOR.GameEventSystem.Events.ratioChanged.Invoke();
        CurrentRatio = newRatio;
    }
    
    public static bool CheckScene(string sceneName)
    {
        // Looks through every loaded scene, including additively loaded ones, for an exact name
        // match.
        var scenes =  new UnityEngine.SceneManagement.Scene[UnityEngine.SceneManagement.SceneManager.sceneCount];
        for (var i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
        {
            scenes[i] = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
        }
        return scenes.Any(x => x.name == sceneName);
    }
}
