using ELRENOR;
using UnityEngine.SceneManagement;

public class TakeOffSplashScreenManager : SplashscreenManager
{

    protected override void LoadFirstScene()
    {
        UnityEngine.Debug.Log("Splash screen : load scene at index 1");
        // The loading screen is opened before the scene load; what the next scene loads closes it.
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();

        // Index 1 is the second scene in the build list; the splash screen is expected at index 0.
        SceneManager.LoadScene(1);
    }
}
