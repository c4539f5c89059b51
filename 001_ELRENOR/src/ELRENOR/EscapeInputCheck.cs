/*
 * Handles the Escape key each frame. While a LevelScheduler exists, the key is ignored at level
 * end or in a minigame. Otherwise it closes the last popup on the stack if that popup allows
 * back-button closing, or, when no popups are stacked, clears the main screen's backButtonBlock
 * flag.
 */
using UnityEngine;

namespace ELRENOR
{
    public class EscapeInputCheck : ELRENORMono
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (Singleton<LevelScheduler>.Instance)
                {
                    if (Singleton<LevelScheduler>.Instance.IsLevelEnd() || Singleton<LevelScheduler>.Instance.IsInMinigame()) 
                        return;
                }

                if (PopupManager.stack.Count > 0)
                {
                    if (PopupManager.stack[PopupManager.stack.Count - 1].CloseOnBackButton())
                        PopupManager.stack[PopupManager.stack.Count - 1].Close();
                }
                else  
                {
                    MainScreenController.Instance.backButtonBlock = false;
                }
            }
        }
    }
}
