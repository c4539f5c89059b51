/*
 * Button handler that forwards a click to SmcManager.Instance.ResetSmc.
 */
using UnityEngine;

public class ResetSmcButton : MonoBehaviour
{
    public void OnButtonClicked()
    {
        SmcManager.Instance.ResetSmc();
    }
}
