using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

/// <summary>
/// Builds compounds out of its IngredientButtons. The first ingredient of a recipe starts a
/// compound and reserves an inventory slot for its result; each following ingredient must be the
/// next step of a recipe that matches the steps done so far. Finishing the last step loots the
/// result into the reserved slot. Going to anything but an ingredient cancels the compound.
/// </summary>
public class CompoundAssembler : ELRENORMono
{
    [SerializeField]
    private List<CompoundRecipe> recipes = new List<CompoundRecipe>();

    [Tooltip("Shows the compound in the bar's balloon instead of the default compound balloon.")]
    [SerializeField]
    private bool isCustomBarBalloon;

    /// <summary>
    /// Product reserved in the inventory for the compound in progress; the Tray reads it to drop
    /// the reservation on cancel.
    /// </summary>
    public Product lastItemInteracted;

    /// <summary>
    /// Recipes that still match every step done.
    /// </summary>
    private readonly List<CompoundRecipe> candidates = new List<CompoundRecipe>();
    private CompoundRecipe currentRecipe;
    private Inventory.CompoundReservation reservation;
    /// <summary>
    /// Index of the last step done, -1 before the first ingredient is worked.
    /// </summary>
    private int stepDone = -1;
    private IngredientButton pendingIngredient;

    public bool IsCustomBarBalloon
    {
        get { return isCustomBarBalloon; }
    }

    private bool InProgress
    {
        get { return currentRecipe != null; }
    }

    private void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.workFinished.AddListener(OnWorkFinished);
            events.compoundStarting.AddListener(OnCompoundStarting);
            events.allCompoundsCancelled.AddListener(CancelCompound);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Accepts the ingredient when it is the next step of a matching recipe. The first ingredient
    /// also needs a free inventory slot for the result.
    /// </summary>
    public bool HeroWantsToWorkOnIngredient(IngredientButton ingredient)
    {
        int nextStep = stepDone + 1;
        List<CompoundRecipe> matching = new List<CompoundRecipe>();
        List<CompoundRecipe> searched = InProgress ? candidates : recipes;
        for (int i = 0; i < searched.Count; i++)
        {
            if (nextStep < searched[i].steps.Count && searched[i].GetStep(nextStep).button == ingredient)
            {
                matching.Add(searched[i]);
            }
        }

        if (matching.Count == 0)
        {
            return false;
        }

        if (!InProgress)
        {
            Inventory inventory = Hero.Instance.Inventory;
            if (inventory.IsFull())
            {
                GameEventSystem.Events.inventoryFull.Invoke(matching[0].GetResult().product);
                return false;
            }

            GameEventSystem.Events.compoundStarting.Invoke(this);
            reservation = new Inventory.CompoundReservation(matching[0]);
            inventory.ReserveSlot(reservation);
            lastItemInteracted = reservation.product;
        }
        else if (matching[0] != currentRecipe)
        {
            reservation.compoundRecipe = matching[0];
            lastItemInteracted = reservation.product;
        }

        currentRecipe = matching[0];
        candidates.Clear();
        candidates.AddRange(matching);
        pendingIngredient = ingredient;
        return true;
    }

    private void OnWorkFinished(GameButton button)
    {
        if (!InProgress || button == null || button != pendingIngredient)
        {
            return;
        }

        pendingIngredient = null;
        stepDone++;
        IngredientButton ingredient = (IngredientButton)button;
        ingredient.ConsumeItem();

        CompoundRecipe.Step step = currentRecipe.GetStep(stepDone);
        if (stepDone == 0)
        {
            GameEventSystem.Events.compoundFirstStep.Invoke(step);
        }
        else if (!currentRecipe.IsLastStep(stepDone))
        {
            GameEventSystem.Events.compoundStep.Invoke(step);
        }

        if (!currentRecipe.IsLastStep(stepDone))
        {
            reservation.step = stepDone;
            return;
        }

        GameEventSystem.Events.compoundStepFinished.Invoke(step);

        LootObject result = currentRecipe.GetResult();
        ResetCompound();
        lastItemInteracted = null;

        result.parentButton = ingredient;
        result.origin = LootObject.eLootOrigin.compound;
        result.Execute();
        GameEventSystem.Events.compoundConsumed.Invoke(this);
    }

    /// <summary>
    /// Another assembler started a compound: the BalloonManager already dropped the reservations,
    /// so this one only forgets its own.
    /// </summary>
    private void OnCompoundStarting(CompoundAssembler assembler)
    {
        if (assembler != this)
        {
            ResetCompound();
        }
    }

    private void CancelCompound()
    {
        if (!InProgress)
        {
            return;
        }

        Inventory.Slot slot = reservation.inventorySlot;
        ResetCompound();
        GameEventSystem.Events.compoundCancelled.Invoke(this);

        if (Tray.Instance)
        {
            Tray.Instance.CompoundCancelled(this);
        }
        else if (slot != null && slot.IsReserved())
        {
            slot.Empty();
        }
        lastItemInteracted = null;
    }

    private void ResetCompound()
    {
        currentRecipe = null;
        candidates.Clear();
        reservation = null;
        stepDone = -1;
        pendingIngredient = null;
    }
}
