/*
 * Refreshes the inherited hitbox every frame so it follows the moving object.
 */
using UnityEngine;

namespace ELRENOR
{
    public class DynamicPointable : Pointable
    {
        #region MONOBEHAVIOR

        void Update()
        {
            RefreshHitbox(transform.position);
        }

        #endregion
    }
}
