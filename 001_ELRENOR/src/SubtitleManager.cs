/*
 * Singleton that shows a subtitle window with a given text and hides it when a dialog or a
 * cinematic is skipped. When pauses is true, opening it also raises dialogShown.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

public class SubtitleManager : Singleton<SubtitleManager>
{
    [SerializeField] private GameObject subtitleWindow;
    [SerializeField] private TextMeshProUGUI text;

    /// <summary>
    /// Both skip events close the subtitle. One listener is registered with this component as its
    /// explicit argument, the other inside a GameEventSystem.Context scope for this component.
    /// </summary>
    private void OnEnable()
    {
        GameEventSystem.Events.dialogSkipped.AddListener(OnDialogSkipped, this);
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.cinematicSkipped.AddListener(OnDialogSkipped);
        }
    }

    void OnDialogSkipped()
    {
        CloseSubtitle();
    }

    public bool IsOpened()
    {
        // Uses activeInHierarchy, so a window under an inactive parent counts as closed.
        return subtitleWindow.activeInHierarchy;
    }

    public void OpenWithText(string textToDisplay, bool pauses = true)
    {
        text.text = textToDisplay;
        subtitleWindow.gameObject.SetActive(true);

        if (pauses)
            GameEventSystem.Events.dialogShown.Invoke();
    }

    public void CloseSubtitle()
    {
        subtitleWindow.gameObject.SetActive(false);
    }
}
