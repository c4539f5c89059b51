using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ELRENOR;

/// <summary>
/// A store where to put products when you buy them.
/// </summary>
public class Inventory
{
    /// <summary>
    /// Number of slots in the inventory.
    /// </summary>
    protected int size;
    /// <summary>
    /// The real final slots that can contain the product.
    /// </summary>
    public List<Slot> inventorySlots = new List<Slot>();
    /// <summary>
    /// Capacity of slots in the inventory at the given moment.
    /// </summary>
    protected int capacity = 4;

    /// <summary>
    /// Lists the different states a slot.
    /// <para/> - Empty : no product is stored here.
    /// <para/> - Reserved : a product is ready to be stored (Compound only).
    /// <para/> - Full : a produce is effectively stored.
    /// </summary>
    public enum SlotState { Empty, Reserved, Full }

    /// <summary>
    /// Different type of product reservation.
    /// </summary>
    [Serializable]
    public class SlotReservation
    {
        /// <summary>
        /// Back-reference set by Slot.Reserve; the preview-changed events below pass it, so it is
        /// null until the reservation is placed in a slot.
        /// </summary>
        public Inventory.Slot inventorySlot;
        /// <summary>
        /// Reserved product in the slot, it can be changed.
        /// </summary>
        public Product _product;
        public SlotReservation( Product product )
        {
            _product = product;
        }

        /// <summary>
        /// Product associated with the reservation.
        /// </summary>
        public Product product
        {
            // Setting this only changes the previewed product; the slot state is not touched, so
            // the slot stays Reserved.
            get { return _product; }
            set {
                _product = value;
                GameEventSystem.Events.slotPreviewChanged.Invoke( inventorySlot );
            }
        }

        /// <summary>
        /// Retrieve info toint representing the preview in inventory bar.
        /// </summary>
        /// <returns>The sprite of the preview.</returns>
        public virtual Sprite GetPreviewSprite()
        {
            return product.sprite;
        }
    }

    /// <summary>
    /// Product reservation used for Service in inventory.
    /// </summary>
    [Serializable]
    public class ProductReservation : SlotReservation
    {
        public ProductReservation( Product product ) : base( product ) {}
    }

    /// <summary>
    /// Compound product reservation used for inventory.
    /// </summary>
    public class CompoundReservation : SlotReservation
    {
        /// <summary>
        /// Compound to display.
        /// </summary>
        protected CompoundRecipe _compoundRecipe;
        protected int _step;

        /// <param name="compoundRecipe">The compound to display in the inventory.</param>
        public CompoundReservation( CompoundRecipe compoundRecipe ) : base( compoundRecipe.GetResult().product )
        {
            _compoundRecipe = compoundRecipe;
            _step = 0;
        }

        /// <summary>
        /// Compound to display.
        /// </summary>
        public CompoundRecipe compoundRecipe {
            get { return _compoundRecipe; }
            set {
                _compoundRecipe = value;
                // Keeps the reserved product in step with the new recipe, so a later Fill must
                // match the new result.
                _product = _compoundRecipe.GetResult().product;
                GameEventSystem.Events.slotPreviewChanged.Invoke( inventorySlot );
            }
        }

        /// <summary>
        /// Index into the recipe's steps; each change raises a preview event so the inventory bar
        /// redraws the matching balloon sprite.
        /// </summary>
        public int step {
            get { return _step; }
            set {
                _step = value;
                GameEventSystem.Events.slotPreviewChanged.Invoke( inventorySlot );
            }
        }

        /// <summary>
        /// Retrieve info toint representing the preview in inventory bar.
        /// </summary>
        /// <returns>The sprite of the preview.</returns>
        public override Sprite GetPreviewSprite()
        {
            // Only the last step shows the finished product's sprite; earlier steps show that
            // step's balloon sprite.
            if ( compoundRecipe.IsLastStep( step ) ) {
                return base.GetPreviewSprite();
            }
            return compoundRecipe.GetStep( step ).balloonSprite;
        }
    }

    /// <summary>
    /// Where to store a product.
    /// </summary>
    [Serializable]
    public class Slot
    {
        /// <summary>
        /// Product in the slot.
        /// </summary>
        public Product _product;
        /// <summary>
        /// Current slot state.
        /// </summary>
        public SlotState _state;
        /// <summary>
        /// If present the slot will be considered as <c>Reserved</c> and not available for any Product except specified into it.
        /// </summary>
        public SlotReservation Reservation;
        /// <summary>
        /// True if the slot was used after a give (like result of compound).
        /// </summary>
        public bool PreDeleted;

        /// <summary>
        /// Every slot starts Empty with no product and no reservation.
        /// </summary>
        public Slot()
        {
            Clear();
        }

        /// <summary>
        /// Product in the slot.
        /// </summary>
        public Product product {
            // A reserved slot reports the reservation's product, so searches by product also match
            // reservations unless they check IsFull.
            get {
                if ( IsEmpty() ) {
                    return null;
                }
                if ( IsReserved() ) {
                    return Reservation.product;
                }
                return _product;
            }
        }

        /// <summary>
        /// Current slot state.
        /// </summary>
        public SlotState state {
            get {
                return _state;
            }
        }

        /// <summary>
        /// Empty the slot, so that no product is inside.
        /// </summary>
        public void Empty()
        {
            // Clear runs before the event, so listeners see an Empty slot;
            // Inventory.OnProductDeleted then moves it to the end of the list.
            Clear();
            GameEventSystem.Events.productRemovedFromInventory.Invoke( this );
        }

        /// <summary>
        /// Clear slot of all data.
        /// </summary>
        private void Clear()
        {
            _product = null;
            Reservation = null;
            _state = SlotState.Empty;
        }

        /// <summary>
        /// Set a preview in the slot, if a product was already in the slot, it won't be changed.
        /// </summary>
        /// <returns>false if the slot is already filled or reserved.</returns>
        public bool Reserve( SlotReservation reservation )
        {
            if ( reservation == null ) {
                return false;
            }
            // Only an Empty slot can take a reservation; Reserved and Full slots are refused.
            if ( !IsEmpty() ) {
                return false;
            }
            Reservation = reservation;
            Reservation.inventorySlot = this;
            _state = SlotState.Reserved;
            GameEventSystem.Events.slotReservedInInventory.Invoke( this );
            return true;
        }

        /// <summary>
        /// Attribute a product to the slot.
        /// </summary>
        /// <returns>false if the slot is alreayd filled.</returns>
        public bool Fill( Product product )
        {
            if ( !product ) {
                return false;
            }
            if ( IsFull() ) {
                return false;
            }
            // A reserved slot only takes the product it was reserved for; any other product moves
            // on to the next slot.
            if ( IsReserved() && product != this.product ) {
                return false;
            }
            _product = product;
            // Filling consumes the reservation, so its preview is dropped and the slot becomes
            // Full.
            Reservation = null;
            _state = SlotState.Full;
            GameEventSystem.Events.productAddedToInventory.Invoke( this );
            return true;
        }

        /// <summary>
        /// Sprite to display in the inventory bar.
        /// </summary>
        /// <returns>The preview sprite to display in the inventory bar.</returns>
        public Sprite GetPreviewSprite()
        {
            switch ( state ) {
                case SlotState.Empty:    return null;
                case SlotState.Reserved: return Reservation.GetPreviewSprite();
                case SlotState.Full:     return product.sprite;
            }
            return null;
        }

        /// <summary>
        /// Slot Empty accessor.
        /// </summary>
        /// <returns>true if this slot is Empty.</returns>
        public bool IsEmpty()
        {
            return state == SlotState.Empty;
        }

        /// <summary>
        /// Slot Reserved accessor.
        /// </summary>
        /// <returns>true if this slot is Reserved.</returns>
        public bool IsReserved()
        {
            return state == SlotState.Reserved;
        }

        /// <summary>
        /// Slot Full accessor.
        /// </summary>
        /// <returns>true if this slot is Full.</returns>
        public bool IsFull()
        {
            return state == SlotState.Full;
        }
    }

    /// <summary>
    /// <para>Constructor of the inventory.</para>
    /// </summary>
    /// <param name="size">Size of the inventory.</param>
    public Inventory( int size )
    {
        // Size and capacity both start at the given value and the slot count matches, so loops
        // bounded by size and by Count cover the same slots.
        this.size = this.capacity = size;
        inventorySlots.Clear();
        for (int i = 0; i < capacity; i++) {
            inventorySlots.Add( new Slot() );
        }
        GameEventSystem.Events.inventoryCreated.Invoke( this );
    }

    /// <summary>
    /// Register to wanted events.
    /// </summary>
    public void RegisterEvents()
    {
        // Listeners are added under this context so UnregisterEvents can remove them all in one
        // call.
        using ( GameEventSystem.Context( this ) ) {
            var e = GameEventSystem.Events;
            e.loot.AddListener( OnLoot );
            e.productRemovedFromInventory.AddListener( OnProductDeleted );
            e.inventoryProductConsumed.AddListener( OnProductConsumed );
            e.inventoryFull.AddListener( OnInventoryIsFull );
            e.heroMistake.AddListener( OnHeroMistake );
        }
    }

    /// <summary>
    /// Unregister from all seetned events.
    /// </summary>
    public void UnregisterEvents()
    {
        GameEventSystem.UnregisterFromAllEvents( this );
    }

    /// <summary>
    /// Callback to some events.
    /// <para />
    /// Store a product in the inventory from a loot.
    /// </summary>
    /// <param name="theLoot">The Loot received.</param>
    private void OnLoot( LootObject theLoot )
    {
        if ( theLoot == null ) {
            Debug.LogError( "Trying to add null LootObject to Inventory." );
            return;
        }
        // Slots are tried in list order: the first matching reservation or Empty slot wins.
        // Emptied slots move to the end, so older entries are filled first.
        for ( int i = 0; i < size; i++ ) {
            if ( inventorySlots[i].Fill( theLoot.product ) ) {
                GameEventSystem.Events.lootToInventory.Invoke( new LootAndInventorySlot() { loot = theLoot, slot = inventorySlots[i] } );
                return;
            }
        }
        // Raised when no slot accepts the product; OnInventoryIsFull handles it by clearing
        // reservations for that product.
        GameEventSystem.Events.inventoryFull.Invoke( theLoot.product );
    }

    /// <summary>
    /// When the inventory is full, we stop all reservations of the same product to allow service to be done.
    /// </summary>
    /// <param name="product">The newly added product</param>
    protected void OnInventoryIsFull( Product product )
    {
        ClearNextReservationsOfProduct( product );
        // The tray hint balloon is shown only the first time the inventory overflows, tracked by a
        // saved flag.
        if ( PlayerData.LoadInt( "firstInventoryOverflow" ) == 0 ) {
            PlayerData.SaveInt( "firstInventoryOverflow", 1 );
            Singleton<BalloonManager>.Instance.CreateTrayHintBalloon( Vector3.zero );
        }
    }

    private void OnHeroMistake( GameButton button )
    {
        if ( !button ) {
            return;
        }
        // Only buttons whose result is a LootObject give a product whose reservations can be
        // cleared.
        var mkButton = button as ItemButtonWithResult;
        if ( !mkButton ) {
            return;
        }
        var loot = mkButton.result as LootObject;
        if ( loot == null ) {
            return;
        }
        ClearNextReservationsOfProduct( loot.product );
    }

    /// <summary>
    /// Clear all reservations following each time they are first apparition after the given product.
    /// </summary>
    /// <param name="product">The product in inventory which triggered the event.</param>
    protected void ClearNextReservationsOfProduct( Product product )
    {
        if ( !product ) {
            return;
        }
        // If no reservation matches, the start index is Count, so the second loop does nothing.
        int firstPreparationInSlots = inventorySlots.Count;
        for ( int i = 0; i < inventorySlots.Count; i++ ) {
            if ( inventorySlots[i].IsReserved() && inventorySlots[i].product == product ) {
                firstPreparationInSlots = i;
                break;
            }
        }
        for ( int i = firstPreparationInSlots; i < inventorySlots.Count; i++ ) {
            if ( inventorySlots[i].IsReserved() && inventorySlots[i].product == product ) {
                // Empty fires productRemovedFromInventory, which moves this slot to the end of the
                // list. The next slot then shifts down to index i, so index i is checked again.
                inventorySlots[i].Empty();
                i--;
            } else {
                break;
            }
        }
    }

    /// <summary>
    /// Callback to some events.
    /// <para />
    /// Remove the slot and place it at the back of queue.
    /// </summary>
    /// <param name="slot">The slot removed.</param>
    private void OnProductDeleted( Slot slot )
    {
        // Moves the emptied slot to the end, so free slots gather at the back and remaining
        // products keep their relative order.
        inventorySlots.Remove( slot );
        inventorySlots.Add( slot );
    }

    /// <summary>
    /// Callback to some event.
    /// <para />
    /// Allow to consume a product in the inventory according to it's type as a parameter.
    /// </summary>
    /// <param name="product">The reference to the product wanted to consume.</param>
    private void OnProductConsumed( Product product )
    {
        if ( !product ) {
            return;
        }
        // Only Full slots count, so a reservation for the same product is never consumed. Only the
        // first match is reported.
        for (int i = 0; i < inventorySlots.Count; i++) {
            if ( inventorySlots[i].IsFull() && inventorySlots[i].product == product ) {
                GameEventSystem.Events.productComsumed.Invoke( inventorySlots[i] );
                return;
            }
        }
        Debug.LogError( "Trying to delete a product that is not present in the Inventory (" + product + ")." );
    }

    /// <summary>
    /// Retrieve product at position of index.
    /// </summary>
    /// <param name="index">The slot position in inventory to retrieve.</param>
    /// <returns>The product at position.</returns>
    public Slot GetSlotAt( int index )
    {
        // Index follows the current list order, which changes whenever a slot is emptied.
        return inventorySlots[index];
    }

    /// <summary>
    /// Retrieve the size (capacity) of inventory.
    /// </summary>
    /// <returns>The current number of slot in inventory.</returns>
    public int GetSize()
    { 
        return size;
    }

    /// <summary>
    /// Retrieve the current capacity of inventory.
    /// </summary>
    /// <returns>The current capacity of inventory.</returns>
    public int GetCapacity()
    {
        return capacity;
    }

    /// <summary>
    /// Check if the inventory contains the given product.
    /// </summary>
    /// <param name="product">The product to search for.</param>
    /// <returns>True if inventory contains the given product.</returns>
    public bool Contains( Product product )
    {
        if ( !product ) {
            return false;
        }

        for ( int i = 0; i < inventorySlots.Count; i++ )
        {
            // Reserved slots match too, because Slot.product returns the reservation's product.
            if ( inventorySlots[i].product == product ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Retrieve a list of the requested products (with the same order) that are contained in the inventory.
    /// <para>Same can be found multiple time if requested multiple time.</para>
    /// </summary>
    /// <param name="requestProducts">The products to search for.</param>
    /// <returns>All the products that were found in the inventory.</returns>
    public List<Product> GetProducts( List<Product> requestProducts )
    {
        List<Product> foundProducts = new List<Product>();
        foreach ( Product requestProduct in requestProducts ) {
            // Each request takes the first slot holding that product. Asking twice for a product
            // held once returns it twice, and reserved slots also match.
            Slot slot = inventorySlots.Find( ( Slot o ) => o.product == requestProduct );
            if ( slot != null ) {
                foundProducts.Add( slot.product );
            }
        }
        return foundProducts;
    }

    /// <summary>
    /// Check if inventory contains at least a given product.
    /// </summary>
    /// <param name="products">The products to search for.</param>
    /// <returns>True if the inventory contains at least a given product.</returns>
    public bool ContainsProduct( List<Product> products )
    {
        // An empty request list always gives false.
        if ( products.Count < 1 ) {
            return false;
        }

        for ( int i = 0; i < inventorySlots.Count; i++ )
        {
            // Only Full slots count here, unlike Contains.
            if ( inventorySlots[i].IsFull() && products.Any( o => o == inventorySlots[i].product ) ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Check if the inventory contain a reservation for the given product.
    /// </summary>
    /// <param name="product">The product to search for.</param>
    /// <returns>True if the inventory contains a reservation for the given product.</returns>
    public bool ContainsReservationFor( Product product )
    {
        if ( !product ) {
            return false;
        }

        for (int i = 0; i < size; i++)
        {
            if ( inventorySlots[i].IsReserved() && inventorySlots[i].product == product ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Retrieve an empty slot and set a preview into it.
    /// </summary>
    /// <param name="reservation">Product to display as a preview.</param>
    /// <returns>The slot where the product is reserved.</returns>
    public Slot ReserveSlot( SlotReservation reservation )
    {
        // Takes the first Empty slot in list order and returns null when every slot is Reserved or
        // Full.
        for (int i = 0; i < inventorySlots.Count; i++)
        {
            if ( inventorySlots[i].Reserve( reservation ) ) {
                return inventorySlots[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Inventory Full accessor.
    /// </summary>
    /// <returns>true if the inventory is full.</returns>
    public bool IsFull()
    {
        // A slot counts as used when Reserved or Full, so reservations alone can make the
        // inventory full.
        for ( int i = 0; i < size; i++ )
        {
            if ( inventorySlots[i].IsEmpty() ) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Computes the number of filled slot in the inventory.
    /// </summary>
    /// <returns>The number of used slot in the inventory.</returns>
    public int CountFilledSlot()
    {
        int count = 0;
        for (int i = 0; i < size; i++)
        {
            if ( !inventorySlots[i].IsEmpty() ) {
                count += 1;
            }
        }
        return count;
    }

    /// <summary>
    /// Cancels all reservations
    /// </summary>
    [CheatFunction( CheatCategory.InGame )]
    public static void CheatCancelAllReservations()
    {
        Hero.Instance.Inventory.CancelAllReservations();
    }

    public void CancelAllReservations()
    {
        if ( inventorySlots == null ) {
            return;
        }
        int index = inventorySlots.Count;
        // Walks backwards because each Empty moves the slot to the end of the list; going forwards
        // would skip entries.
        while ( --index >= 0 ) {
            Slot slot = inventorySlots[index];
            if ( slot.IsReserved() ) {
                slot.Empty();
            }
        }
    }

    public int NumberOfReservations()
    {
        int reservationsCount = 0;
        foreach ( Slot slot in inventorySlots ) {
            if ( slot.IsReserved() ) {
                reservationsCount++;
            }
        }
        return reservationsCount;
    }
}
