/*
 * Handles requests to open and close the loading screen. Opening picks a random localized
 * description, starts the animated dots, rotates which pet is shown, and asks PopupManager to show
 * the screen; closing asks PopupManager to hide it. Listeners are added under this object's
 * context on enable and removed, along with any running coroutines, on disable.
 */
using TMPro;
using UnityEngine;
using ELRENOR;
using System.Collections;
using System.Collections.Generic;

public class LoadingScreenManager : ELRENORMono
{
    [SerializeField]
    private TextMeshProUGUI description;
    [SerializeField]
    private TextMeshProUGUI dotsText;
    [SerializeField]
    private List<GameObject> pets;
    [SerializeField]
    private CanvasGroup group;

    void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.requestOpenLoadingScreen.AddListener(ShowLoadingScreen);
            events.requestCloseLoadingScreen.AddListener(HideLoadingScreen);
        }
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        StopAllCoroutines();
    }

    void HideLoadingScreen()
    {
        PopupManager.HideLoadingScreen();
    }

    void ShowLoadingScreen()
    {
        // With no descriptions configured no description is shown; the loading screen still opens.
        if (ScriptableObjectSingleton<GameParameters>.Instance.LoadingScreenDescriptions.Count < 1)
        {
            Debug.LogErrorFormat("Please add loading descriptions tp Game Parameters.");
        }
        else if (description != null)
        {
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to Count-1 and the key suffix from 1 to Count.
            int randomHitStringNumber = Random.Range(0, ScriptableObjectSingleton<GameParameters>.Instance.LoadingScreenDescriptions.Count);
            string textToSet = Localization.Localize(ScriptableObjectSingleton<GameParameters>.Instance.LoadingScreenLocalKey + (randomHitStringNumber + 1));
            description.text = textToSet;
            // Stops the previous dots loop so only one runs at a time.
            StopAllCoroutines();
            StartCoroutine(StartDotsAnim());
        }

        // With fewer than two pets, nothing is toggled and no rotation is stored.
        if (pets != null && pets.Count > 1)
        {
            // The stored -1 default means no pet has been shown yet, so the first pet is used;
            // after that the choice advances and wraps, so a stored 2 with 3 pets gives 0.
            int preferedPet = PlayerData.LoadInt("Loading_screen_pet_key", -1);

            if (preferedPet == -1)
            {
                preferedPet = 0;
            }
            else{ //Not the first time
                preferedPet = (preferedPet + 1) % pets.Count;
            }

            for (int i = 0; i < pets.Count; ++i)
            {
                pets[i].SetActive(i == preferedPet);
            }
            
            PlayerData.SaveInt("Loading_screen_pet_key", preferedPet);
        }
        
        PopupManager.ShowLoadingScreen();

        // Forces full opacity in case the group was faded out earlier.
        if (group != null)
            group.alpha = 1f;
    }

    /// <summary>
    /// Appends a dot every 0.4 s up to three, clears the text, then starts itself again as a new
    /// coroutine, looping until StopAllCoroutines is called.
    /// </summary>
    IEnumerator StartDotsAnim()
    {
        yield return new WaitForSeconds(0.4f);
        string startString = string.Empty;
        for (int i = 0; i < 3; ++i)
        {
            dotsText.text += ".";
            yield return new WaitForSeconds(0.4f);
        }

        dotsText.text = startString;
        StartCoroutine(StartDotsAnim());
    }
}
