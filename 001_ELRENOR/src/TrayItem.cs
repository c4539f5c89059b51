/*
 * One tray cell: it shows its inventory slot's product at full alpha or as a half-alpha ghost. It
 * asks for removal through removeTrayItemClick on a double click or, in bar levels, on a long
 * press. Tray sets Block, OutsideBlock, ItemComing and DisableImage to control its input and
 * display.
 */
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TrayItem : ELRENORMono, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform Rect;
    public Image Image;
    public Inventory.Slot Slot;
    public GameObject DeleteCross;
    public bool DisableImage;
    public bool Block;
    public bool ItemComing;
    public bool IsBarPreDeletePhase;
    [SerializeField] private Animator barDeleteAnimator;
    [SerializeField] private Image barDeleteImage;
    [SerializeField] private GameObject recycle;

    private int currentPressTime;
    private bool pressed;

    public bool OutsideBlock;
    float lastClick;

    int pressTreshold = 700;
    float interval = 0.4f;

    public void OnClick()
    {
        if (Block || OutsideBlock) return;

        // Two clicks within interval (0.4 s) remove the item: clicks at 10.0 and 10.3 fire the
        // event, and lastClick then resets to 0 so a third click starts a new pair.
        if (lastClick + interval > Time.time)
        {
            GameEventSystem.Events.removeTrayItemClick.Invoke(this);
            lastClick = 0;
        }
        else
        {
            lastClick = Time.time;
        }
    }

    public void AnimateDelete(bool show)
    {
        DeleteCross.SetActive(show);
    }

    public void ResetBarAnimationImage()
    {
        recycle.gameObject.SetActive(false);
    }

    public void ShowItem()
    {
        // Without a product sprite, the previous sprite stays and OutsideBlock is not cleared.
        if (Slot.product.sprite != null)
        {
            Image.sprite = Slot.product.sprite;
            OutsideBlock = false;
        }
        Image.enabled = !DisableImage;
        Image.color = new Color(1, 1, 1, 1);
    }

    public void EnableIGhostImage()
    {
        Sprite spr = Slot.GetPreviewSprite();
        if (spr != null)
        {
            Image.sprite = spr;
        }
        Image.enabled = !DisableImage;
        Image.color = new Color(1, 1, 1, 0.5f);
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (Block || OutsideBlock) return;
        pressed = true;
    }

    private void Update()
    {
        // The long press works only in bar levels, or where no LevelScheduler exists.
        if (Singleton<LevelScheduler>.Instance != null && !Singleton<LevelScheduler>.Instance.IsBar) return;

        if (!pressed) return;
        // The press counter grows by 10 per frame, not by time, so it takes 71 frames to cross
        // 700.
        currentPressTime += 10;

        if (currentPressTime > pressTreshold)
        {
            currentPressTime = 0;
            // The counter restarts while the press is still held, so keeping it down schedules
            // another removal every 71 frames, each after CoctailsDestroyDelay.
            CustomInvoke.Invoke(this, () => GameEventSystem.Events.removeTrayItemClick.Invoke(this), Singleton<CoctailController>.Instance.CoctailsDestroyDelay);
        }

    }

    public void OnPointerUp(PointerEventData data)
    {
        pressed = false;
    }
}
