/*
 * Draws the hero's inventory as a row or column of TrayItem cells and animates items flying in and
 * being removed. When the inventory is created, Init builds one slot, one TrayItem and one fake
 * tutorial slot for each unit of capacity. Update then binds TrayItems[i] to inventory slot i
 * every frame and picks a ghost, full or hidden display. On removal, the later cells slide one
 * slot over with DOTween while the grid layout is off, and the removed cell moves to the end of
 * the list and of the sibling order. FreeTray clears BlockTray and TrayBusy together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class Tray : ELRENORMono
{
    /// <summary>
    /// Set in OnEnable, so the tray enabled most recently is the one reached here.
    /// </summary>
    public static Tray Instance;

    [SerializeField] private GridLayoutGroup itemsGrid;
    [SerializeField] private GridLayoutGroup fakeSlotsGrid;
    [SerializeField] private GridLayoutGroup slotsGrid;
    [SerializeField] private RectTransform backgroundRect;
    [SerializeField] private RectTransform slotsParent;
    [SerializeField] private GameObject slotPrefab;
    [SerializeField] private GameObject fakeSlotPrefab;

    [SerializeField] private TrayItem trayItemPrefab;

    [SerializeField] private float trayMoveTime = 0.2f;
    [SerializeField] private float deleteAnimationTime = 0.3f;

    [SerializeField] bool vertical;

    [SerializeField] bool debug;

    [SerializeField] FakeTutorialTray fakeTray;

    public Transform OverloadBalloonAnchor;

    public bool TrayBusy;
    public bool BlockTray;
    public List<TrayItem> TrayItems = new List<TrayItem>();

    public RectTransform SlotsParent => slotsParent;
    public GameObject SlotPrefab => slotPrefab;
    public TrayItem TrayItemPrefab => trayItemPrefab;

    /// <summary>
    /// Width of one item-grid cell; it is the slide distance on both axes and sets the size of
    /// flying copies.
    /// </summary>
    float slotSize;
    Coroutine barTrayDeleteRoutine;

    int slotsCount;

    private void Init(Inventory inventory)
    {
        // Each call appends as many cells as the capacity to all three grids and to
        // fakeTray.Slots.
        slotsCount = inventory.GetCapacity();
        slotSize = itemsGrid.cellSize.x;

        for (int i = 0; i < slotsCount; i++)
        {
            Instantiate(slotPrefab, slotsParent);

            TrayItem ti = Instantiate(trayItemPrefab, itemsGrid.transform);
            TrayItems.Add(ti);

            GameObject fst = Instantiate(fakeSlotPrefab, fakeSlotsGrid.transform);
            fakeTray.Slots.Add(fst.GetComponent<RectTransform>());
        }

        AdjustTraySize();
    }

    private void OnEnable()
    {
        Instance = this;
        using (GameEventSystem.Context(this))
        {
            EventHolder eh = GameEventSystem.Events;
            eh.inventoryCreated.AddListener(Init);
            eh.productComsumed.AddListener(ProductRemovedFromInventory);
            eh.lootToInventory.AddListener(ProductAddedToInventory);
            eh.removeTrayItemClick.AddListener(RemoveTrayItemClick);
        }

    }

    private void ProductRemovedFromInventory(Inventory.Slot slot)
    {
        Log("ProductRemovedFromInventory", slot);
        var item = TrayItems.Find(o => o.Slot == slot);
        if (item == null) return;
        StartCoroutine(RemoveItem(item, false, false));
    }

    private void AdjustTraySize()
    {
        // GameParameters.TrayInfo needs an entry whose TraySize equals the capacity; that entry
        // sets the column or row count of all three grids and the background size.
        var trayInfo = ScriptableObjectSingleton<GameParameters>.Instance.TrayInfo.Find(o => o.TraySize == slotsCount);
        itemsGrid.constraintCount = trayInfo.GridCapacity;
        fakeSlotsGrid.constraintCount = trayInfo.GridCapacity;
        slotsGrid.constraintCount = trayInfo.GridCapacity;

        backgroundRect.sizeDelta = new Vector2(trayInfo.BackgroundWidth, trayInfo.BackgroundHeigh);
    }

    public void CompoundCancelled(CompoundAssembler ca)
    {
        Product reservation = ca.lastItemInteracted;
        Log("ProductRemovedFromInventory", reservation);

        // Only a tray item that still holds a reservation for the last product interacted with
        // matches; lastItemInteracted is cleared whether or not one is found.
        var item = TrayItems.Find(o => o.Slot.product == reservation && o.Slot.Reservation != null);

        ca.lastItemInteracted = null;

        if (item == null)
        {
            Log("ITEM INST RESERVED!", reservation);
            return;
        }

        // With emptySlot true, the inventory slot is emptied at once and the
        // productDestroyedInInventory event is skipped.
        StartCoroutine(RemoveItem(item, false, true));
    }

    private void ProductAddedToInventory(LootAndInventorySlot slot)
    {
        Log("ProductAddedToInventory", slot.loot.product);
        AddItemToSlot(slot);
    }

    private void RemoveTrayItemClick(TrayItem trayItem)
    {
        if (BlockTray) return;

        Log("RemoveTrayItemClick", trayItem.Slot.product);

        float blockDelay = IsItemLast(trayItem) ? deleteAnimationTime : deleteAnimationTime + trayMoveTime;

        // Every cell ignores clicks for half a second, and BlockTray, set inside RemoveItem, turns
        // away further removals until FreeTray runs.
        StartCoroutine(BlockItemTray(blockDelay));
        StartCoroutine(RemoveItem(trayItem, true, false));
    }

    private bool IsItemLast(TrayItem trayItem)
    {
        // Compares with the last cell whose slot is full, so removing that cell needs no slide.
        TrayItem lastItem = TrayItems.LastOrDefault(o => o.Slot.IsFull());
        bool last = lastItem == trayItem;
        return last;
    }

    IEnumerator BlockItemTray(float blockDelay)
    {
        foreach (var item in TrayItems)
        {
            item.Block = true;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (var item in TrayItems)
        {
            item.Block = false;
        }
    }

    private TrayItem GetReservedSlot(Inventory.Slot slot)
    {
        TrayItem trayItem = TrayItems.FirstOrDefault(o => o.Slot == slot);
        if (trayItem == null)
        {
            return null;
        }
        return trayItem;
    }

    // Update is called once per frame
    void Update()
    {
        // Binding is by index, so TrayItems must hold at least as many cells as the inventory has
        // slots.
        if (TrayItems.Count < 1) return;
        if(Hero.Instance.Inventory == null) return;

        for (int i = 0; i < Hero.Instance.Inventory.inventorySlots.Count; i++)
        {
            var currentSlot = Hero.Instance.Inventory.inventorySlots[i];
            var trayItem = TrayItems[i];

            trayItem.Slot = currentSlot;

            // A reservation or an item still in flight shows the half-alpha ghost and a product
            // shows at full alpha. An empty slot hides the image and sets OutsideBlock, so the
            // cell takes no clicks.
            if (currentSlot.Reservation != null || trayItem.ItemComing)
            {
                trayItem.EnableIGhostImage();
            }
            else if (currentSlot._product != null)
            {
                trayItem.ShowItem();
            }
            else
            {
                trayItem.OutsideBlock = true;
                trayItem.Image.enabled = false;
            }
        }
    }

    public void RemoveItemFromTray(TrayItem trayItem, bool clickDelete, bool emptySlot)
    {
        StartCoroutine(RemoveItem(trayItem, clickDelete, emptySlot));
    }

    IEnumerator RemoveItem(TrayItem trayItem, bool clickDelete, bool emptySlot) //remove item from tray
    {
        // A cell whose slot is already empty has nothing to remove, and BlockTray stays as it was.
        if (trayItem.Slot.IsEmpty()) yield break;

        BlockTray = true;
        TrayItem deleteTrayItem = TrayItems.Find(o => o == trayItem);

        if (clickDelete)
        {
            deleteTrayItem.AnimateDelete(true);

            if (deleteTrayItem.Slot._product == ScriptableObjectSingleton<GameParameters>.Instance.lobbyKeyProduct)
            {
                Bell.TrayRestock();
            }

            yield return new WaitForSeconds(deleteAnimationTime);
        }

        deleteTrayItem.AnimateDelete(false);
        // DisableImage keeps Update from turning this cell's image back on while it slides.
        deleteTrayItem.DisableImage = true;

        if (emptySlot)
        {
            deleteTrayItem.Slot.Empty();
        }

        // The layout group is off during the slide so that it cannot snap the tweened cells back;
        // FreeTray turns it on again.
        itemsGrid.enabled = false;

        int index = TrayItems.IndexOf(deleteTrayItem);
        TrayItems[index].Image.enabled = false;

        // The last full cell has nothing after it to close the gap, so its slide is instant.
        float barMoveTime = IsItemLast(deleteTrayItem) ? 0 : trayMoveTime;

        // Example with five cells and index 1: cells 1 to 4, the removed one included, each move
        // one slotSize left, or down when vertical.
        for (int i = index; i < TrayItems.Count; i++)
        {
            TrayItem item = TrayItems[i];

            if (vertical)
            {
                DOTween.To(() => item.Rect.anchoredPosition3D, y => item.Rect.anchoredPosition3D = y, new Vector3(item.Rect.anchoredPosition3D.x, item.Rect.anchoredPosition3D.y - slotSize), barMoveTime);
            }
            else
            {
                DOTween.To(() => item.Rect.anchoredPosition3D, x => item.Rect.anchoredPosition3D = x, new Vector3(item.Rect.anchoredPosition3D.x - slotSize, item.Rect.anchoredPosition3D.y), barMoveTime);
            }

        }

        yield return new WaitForSeconds(barMoveTime);

        // When the slot was not emptied up front, the destroyed event fires while the slot still
        // holds its product, and only then is the slot emptied.
        if (!emptySlot)
        {
            GameEventSystem.Events.productDestroyedInInventory.Invoke(deleteTrayItem.Slot);
            deleteTrayItem.Slot.Empty();
        }

        // The removed cell goes to the last sibling and list position, so it becomes the empty
        // cell at the end once the grid lays out again.
        deleteTrayItem.Rect.SetAsLastSibling();
        TrayItems.Remove(deleteTrayItem);
        TrayItems.Add(deleteTrayItem);
        deleteTrayItem.DisableImage = false;
        deleteTrayItem.ResetBarAnimationImage();

        FreeTray();
    }

    public void AddItemToSlot(LootAndInventorySlot loot)
    {
        // Only loot whose inventory slot already has a bound cell gets an animation; ItemComing
        // keeps that cell showing the ghost until the flying copy lands.
        TrayItem ti = GetReservedSlot(loot.slot);
        if (ti == null)
        {
            return;
        }

        ti.ItemComing = true;

        // The flying copy is a separate TrayItem under the tray, twice a cell in size, starting at
        // the loot's button.
        TrayItem trayItem = Instantiate(trayItemPrefab, this.transform);
        trayItem.Rect.position = loot.loot.parentButton.transform.position;
        trayItem.Rect.sizeDelta = new Vector2(slotSize * 2, slotSize * 2);
        trayItem.Slot = loot.slot;
        trayItem.EnableIGhostImage();
        Vector3 destination = ti.Rect.position;

        StartCoroutine(ItemFlyToTray(trayItem, destination, ti));
    }

    IEnumerator ItemFlyToTray(TrayItem fakeTrayItem, Vector3 destination, TrayItem slotTrayItem)
    {
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.flyingProductSFX, ScriptableObjectSingleton<GameParameters>.Instance.trayAMG);
        AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(fakeTrayItem.Rect, fakeTrayItem.Rect.position, destination, ScriptableObjectSingleton<GameParameters>.Instance.lootToTrayTravelDuration, 0.1f, null);
        // Waits the same lootToTrayTravelDuration given to the move, so the copy is destroyed as
        // it reaches the cell.
        yield return new WaitForMilliseconds(ScriptableObjectSingleton<GameParameters>.Instance.lootToTrayTravelDuration);
        Destroy(fakeTrayItem.gameObject);
        FreeTray();
        // Clearing ItemComing lets the next Update show the real product in the target cell.
        slotTrayItem.Block = false;
        slotTrayItem.ItemComing = false;
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.itemArrivedOnTraySFX, ScriptableObjectSingleton<GameParameters>.Instance.trayAMG);
    }

    /// <summary>
    /// A display-only variant: the copy carries the given sprite at 1.5 cells and flies to cell
    /// index without touching slot state, ItemComing or FreeTray.
    /// </summary>
    public void FakeProductLootAnimation(Vector3 pos, Inventory.Slot slot, int index, Sprite sprite)
    {
        TrayItem trayItem = Instantiate(trayItemPrefab, this.transform);
        trayItem.Rect.position = pos;
        trayItem.Rect.sizeDelta = new Vector2(slotSize * 1.5f, slotSize * 1.5f);
        trayItem.Slot = slot;
        trayItem.Image.sprite = sprite;
        trayItem.Image.enabled = true;

        Vector3 destination = TrayItems[index].Rect.position;
        StartCoroutine(FakeItemFlyToTray(trayItem, destination));
    }


    IEnumerator FakeItemFlyToTray(TrayItem fakeTrayItem, Vector3 destination)
    {
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.flyingProductSFX, ScriptableObjectSingleton<GameParameters>.Instance.trayAMG);
        AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(fakeTrayItem.Rect, fakeTrayItem.Rect.position, destination, ScriptableObjectSingleton<GameParameters>.Instance.lootToTrayTravelDuration, 0.1f, null);
        yield return new WaitForMilliseconds(ScriptableObjectSingleton<GameParameters>.Instance.lootToTrayTravelDuration);
        Destroy(fakeTrayItem.gameObject);

        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.itemArrivedOnTraySFX, ScriptableObjectSingleton<GameParameters>.Instance.trayAMG);
    }

    void FreeTray()
    {
        itemsGrid.enabled = true;
        TrayBusy = false;
        BlockTray = false;
    }

    void Log(string log, object logObject)
    {
        if (debug)
        {
            // Logs only when debug is set, and the messages go out through the error log.
            Debug.LogErrorFormat(" --- tray --- {0} = {1}", log, logObject);
        }
    }
}
