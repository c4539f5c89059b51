/*
 * When closing the loading screen is requested, points the canvas's worldCamera at the first
 * active camera whose culling mask shares a layer with the configured mask. It listens from Awake
 * until the component is destroyed.
 */
using UnityEngine;
namespace ELRENOR
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasCameraProvider : MonoBehaviour
    {
        [SerializeField]
        private LayerMask cameraMask;

        private void Awake()
        {
            GameEventSystem.Events.requestCloseLoadingScreen.AddListener(OnLoadingScreenClose, this);
        }

        private void OnDestroy()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnLoadingScreenClose()
        {
            Canvas canvas = GetComponent<Canvas>();
            foreach (Camera cam in Camera.allCameras)
            {
                // Any shared layer bit counts as a match; if no camera matches, worldCamera keeps
                // its earlier value.
                if ((cam.cullingMask & cameraMask) != 0)
                {
                    canvas.worldCamera = cam;
                    break;
                }
            }
        }
    }
}
