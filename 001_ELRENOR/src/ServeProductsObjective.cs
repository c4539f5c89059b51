/*
 * Counts serves of one product toward an objective. Each start of shift reloads the target count
 * and the product from level settings, falls back to serialized values, and resets the count. Each
 * inventory product-consumed event for the matching product moves the gauge forward until the
 * target is met and the objective ends as a success.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class ServeProductsObjective : BaseObjective
{
	[SerializeField]
	private Product desiredProduct;

	[SerializeField]
	private int defaultServesCount = 4;

	private int servesMaxCount;
	private int servesCount;

	private ServeObjectiveSettings objectiveSettings;

	public override int MaxCount => servesMaxCount;

	protected override void Initialize()
	{
		objectiveSettings = Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings == null ? null : Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings as ServeObjectiveSettings;
		servesMaxCount = objectiveSettings ? objectiveSettings.ServesCount : defaultServesCount;
		servesCount = 0;
		// The field is overwritten here, so when the settings give no product, the product already
		// held stays, whether serialized or set on an earlier shift.
		desiredProduct = objectiveSettings && objectiveSettings.product ? objectiveSettings.product : desiredProduct;
		base.Initialize();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		using (ELRENOR.GameEventSystem.Context(this))
		{
			var eventHolder = ELRENOR.GameEventSystem.Events;
			eventHolder.startOfShift.AddListener(StartOfShift);
			eventHolder.inventoryProductConsumed.AddListener(OnProductConsumed);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void StartOfShift(LevelComposition levelCompo)
	{
		Initialize();
	}

	private void OnProductConsumed(Product product)
	{
		// The count check ignores any matching consumption after the target is reached.
		if (servesCount < servesMaxCount && product == desiredProduct)
		{
			servesCount += 1;

			var step = (float)servesCount / (float)MaxCount;
			gauge.SetProgress(step);

			if (servesCount == MaxCount)
			{
				End(true);
			}
		}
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
