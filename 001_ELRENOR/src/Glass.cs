/*
 * A glass standing in a bar slot that is discarded by two clicks within 0.4 seconds. The second
 * click shows the close mark, plays the discard sound and finds its slot while that slot is still
 * Available. After CoctailsDestroyDelay it clears the slot and destroys itself.
 */
using ELRENOR;
using UnityEngine;

public class Glass : GameButton
{
    [SerializeField]
    GameObject closeMark;

    float lastClick = 0;
    float interval = 0.4f;

    /// <summary>
    /// Resets the slot to empty (not Available, no glass, no object) so that GetSlotForGlass can
    /// offer it again.
    /// </summary>
    private void Destroy(CoctailController.CoctailSlot slot)
    {
        slot.Available = false;
        slot.ObjectSpawned = null;
        slot.HaveGlass = false;
        Destroy(this.gameObject);
    }

    public override void OnClicked()
    {
        if (this.lastClick + this.interval > Time.time)
        {
            this.closeMark.SetActive(true);
            CoctailController.CoctailSlot slot = Singleton<CoctailController>.Instance.GetSlotByGlass(gameObject);
            ELRENOR.SFXSingletonPlayer.StaticPlay(ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.BarDiscardGlassSFX, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
            CustomInvoke.Invoke(this, () => Destroy(slot), Singleton<CoctailController>.Instance.CoctailsDestroyDelay);
            this.lastClick = 0;
        }
        else
        {
            this.lastClick = Time.time;
        }
    }
}
