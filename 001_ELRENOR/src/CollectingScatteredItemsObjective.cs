/*
 * Runs a find-the-items objective over a list of clickable scene objects. At each start of shift,
 * Initialize reads the level's sprite list and reskins one object per sprite. It disables and
 * removes any objects beyond the sprite count, so the target equals the number of items left.
 * Clicking a listed object hides it and advances the gauge, the last find calls End(true), and the
 * outro event hides whatever is still showing.
 */
using ELRENOR;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class CollectingScatteredItemsObjective : BaseObjective
{
    [SerializeField]
    private List<GameButton> scatteredObjects; 

    private int foundObjectsCount;
    private CollectingScatteredItemsObjectiveSettings objectiveSettings;

    public override int MaxCount
    {
        get { return scatteredObjects.Count; }
    }

    protected override void Initialize ()
    {
        objectiveSettings = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings != null
            ? ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings as CollectingScatteredItemsObjectiveSettings
            : null;

        // Removal is collected in a second list because scatteredObjects is walked by index in the
        // loop below.
        List<GameButton> ItemsToDelete = new List<GameButton>();
        
        // With no settings, or an empty sprite list, every object keeps its authored sprite and
        // stays in play.
        if (objectiveSettings && objectiveSettings.ItemsSprites != null && objectiveSettings.ItemsSprites.Count > 0)
        {
            for (int i = 0; i < scatteredObjects.Count; i++)
            {
                // Example: with 6 objects and 4 sprites, indices 0 to 3 are reskinned and 4 and 5
                // are marked for removal, giving MaxCount 4.
                if (i < objectiveSettings.ItemsSprites.Count)
                {
                    scatteredObjects[i].GetComponent<SpriteRenderer>().sprite = objectiveSettings.ItemsSprites[i];
                    SimpleInstancedMaterialControl instancedMatControl = scatteredObjects[i].GetComponent<SimpleInstancedMaterialControl>();

                    if (instancedMatControl != null)
                    {
                        // Refreshes the instanced material data after the sprite swap, on objects
                        // that have that component.
                        instancedMatControl.UpdateData();
                    }
                }
                else
                {
                    ItemsToDelete.Add(scatteredObjects[i]);
                    
                }
            }
        }

        foreach (GameButton go in ItemsToDelete)
        {
            go.gameObject.SetActive(false);
            // Removing from the list shrinks MaxCount, which is read live from
            // scatteredObjects.Count.
            scatteredObjects.Remove(go);
        }

        base.Initialize ();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        using (ELRENOR.GameEventSystem.Context(this))
        {
            ELRENOR.EventHolder events = ELRENOR.GameEventSystem.Events;

            events.startOfShift.AddListener(StartOfShift);
            events.gameButtonClicked.AddListener(OnGameButtonClicked);
            events.outroStarted.AddListener( (b)=>DeactivateAll() );
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }
	
    void StartOfShift (LevelComposition levelCompo)
    {
		Initialize();
	}

    void OnGameButtonClicked(GameButton gameButton)
    {
        // Buttons not in the list, including the ones removed in Initialize, are ignored.
        if (scatteredObjects.Contains(gameButton))
        {
            gameButton.gameObject.SetActive(false);
            foundObjectsCount++;

            float progress = ((float)foundObjectsCount) / ((float)MaxCount);
            gauge.SetProgress(progress);

            // With 4 items the gauge rises by 0.25 per find, and the fourth find completes the
            // objective.
            if (foundObjectsCount == MaxCount)
            {
                End(true);
            }
        }
    }

    void DeactivateAll()
    {
        foreach (GameButton gb in scatteredObjects)
            gb.gameObject.SetActive( false );
    }
    
    public override void End(bool success)
    {
        base.End(success);

        if (success && progressEvents.Length > 0)
        {
            progressEvents[0].OnReachedPercentage.Invoke();
        }
    }
}
