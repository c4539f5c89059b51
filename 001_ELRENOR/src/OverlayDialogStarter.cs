/*
 * On Start, opens the overlay dialog popup and runs its Init coroutine with Dialog and no
 * director.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class OverlayDialogStarter : MonoBehaviour
{
    public OverlayDialog Dialog;

    private void Start()
    {
        var popup = PopupManager.PopWindow<OverlayDialogPopup>(PopupManager.popupList.overlayDialogPopup);

        StartCoroutine(popup.Init(Dialog));
    }
}
