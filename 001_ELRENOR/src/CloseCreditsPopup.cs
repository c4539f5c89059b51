/*
 * Button hook that closes the assigned popup window when clicked.
 */
using UnityEngine;

public class CloseCreditsPopup : MonoBehaviour
{
    [SerializeField] private ELRENOR.PopupBaseWindow popup;
    public void Close()
    {
        popup.Close();
    }
}
