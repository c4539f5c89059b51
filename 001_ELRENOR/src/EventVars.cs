/*
 * Declares a set of [Serializable] classes, each closing the generic GameEvent over one payload
 * type and adding no members. Listeners subscribe to these named types, and the payload passed to
 * Invoke has exactly that type. Where an event needs several values, the payload is a single
 * holder type, such as LootAndInventorySlot or CustomerAndAnimation.
 */
using System;
using ELRENOR;
using UnityEngine;

// All the other generic events can only receive a single parameter,
// so in cases were there is more than one pass a holder of fixed variables


[Serializable]
public class HeroEvent : GameEvent<Hero>
{
}

[Serializable]
public class RestockEvent : GameEvent<Restock>
{
}

[Serializable]
public class ItemButtonRestockEvent : GameEvent<ItemButtonRestock> { }

[Serializable]
public class ProductClicked : GameEvent<ProductButton>
{
}

/// <summary>
/// The payload is the Slot type nested inside Inventory, not a whole Inventory.
/// </summary>
[Serializable]
public class InventorySlotEvent : GameEvent<Inventory.Slot>
{
}

[Serializable]
public class InventoryEvent : GameEvent<Inventory>
{
}

[Serializable]
public class IngredientClicked : GameEvent<IngredientButton>
{
}

[Serializable]
public class RestockClicked : GameEvent<RestockButton>
{
}

[Serializable]
public class CookerClicked : GameEvent<CookerButton>
{
}

[Serializable]
public class SelfCookingItemButtonEvent : GameEvent<SelfCookingItemButton>
{
}

[Serializable]
public class LootEvent : GameEvent<LootObject>
{
}

/// <summary>
/// One payload carries both the loot and the target inventory slot.
/// </summary>
[Serializable]
public class LootToInventoryEvent : GameEvent<LootAndInventorySlot>
{
}

[Serializable]
public class ProductEvent : GameEvent<Product>
{ }

[Serializable]
public class CustomerEvent : GameEvent<Customer>
{ }

/// <summary>
/// Pairs a customer with an animation, because the event takes one parameter.
/// </summary>
[Serializable]
public class CustomerTimedEvent : GameEvent<CustomerAndAnimation>
{ }

[Serializable]
public class CompoundAsemblerEvent : GameEvent<CompoundAssembler>
{
}

[Serializable]
public class CompoundStepEvent : GameEvent<CompoundRecipe.Step>
{
}

[Serializable]
public class CustomerSpawnEvent : GameEvent<CustomerParameters>
{
}

/// <summary>
/// The payload is an interface, so any implementing destination can be raised.
/// </summary>
[Serializable]
public class CharacterDestinationEvent : GameEvent<ICharacterDestination>
{
}

[Serializable]
public class StationEvent : GameEvent<Station>
{
}

[Serializable]
public class MiniGameEvent : GameEvent<MiniGame>
{
}

[Serializable]
public class MiniGameWindowEvent : GameEvent<MiniGameWindow>
{
}

[Serializable]
public class SimpleGameEvent : GameEvent<SimpleGame>
{
}

[Serializable]
public class GestureEvent : GameEvent<BaseGesture>
{
}
