/*
 * Tracks the player's SMC score and tier, saves both through PlayerData, and advances the tier as
 * the score passes each tier's MaxScore. Customer, phone-event and objective events and
 * AnySMCScore all award score the same way: a particle event flies from the source to the SMC
 * meter, and the change applies after the heart FX travel time. Awards are dropped until
 * InitSmcMeter supplies a meter. Score and tier changes are broadcast as SmcToken events. Instance
 * is set in OnEnable and cleared in OnDisable, and most methods read settings through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

public class SmcManager : ELRENORMono
{
	public int SMCSCORE;
	public static float BonusValueModifier = 1f;
	public static float BonusPerCustomerValueModifier = 1f;

	public static SmcManager Instance;

	SMCMeter smcMeterInstance;
	
	private const string SMC_VALUE_PREFS_KEY = "SmcValue_key";
	private const string SMC_TIER_INDEX_PREFS_KEY = "SmcTier_key";

	public int TIER_INDEX;
	int currentSmcTierIndexValue;
	int smcScoreValue;
    /// <summary>
    /// Every assignment saves the score at once; the tier index property below does the same.
    /// </summary>
    public int SmcScore { get => smcScoreValue; set {smcScoreValue = value; PlayerData.SaveInt(SMC_VALUE_PREFS_KEY, smcScoreValue);} }
    internal int CurrentSmcTierIndex 
    { 
		get => currentSmcTierIndexValue;
		set
		{
			currentSmcTierIndexValue = value;
			PlayerData.SaveInt(SMC_TIER_INDEX_PREFS_KEY, currentSmcTierIndexValue);
		}
	}

    [SerializeField] SmcSettings smcSettings;
	public SmcSettings SmcSettings => smcSettings;


    void OnEnable()
	{
		Instance = this;

		if(smcSettings == null)
			Debug.LogError("SmcManager: smc settings are not assigned.");

		using (GameEventSystem.Context(this))
		{
			var events = GameEventSystem.Events;
			events.OnCustomerSmcScore.AddListener(CustomerSmcScore);
			events.OnEventSmcScore.AddListener(EventSmcScore);
			events.OnSmcScoreObjectiveCompletion.AddListener(OnSmcScoreForObjective);

		}

		// Restores the saved score and tier, falling back to the current values when nothing has
		// been saved.
		SmcScore = PlayerData.LoadInt(SMC_VALUE_PREFS_KEY, SmcScore);
		CurrentSmcTierIndex = PlayerData.LoadInt(SMC_TIER_INDEX_PREFS_KEY, CurrentSmcTierIndex);
    }

	void OnDisable()
	{
		if(Instance !=null)
		Instance = null;
	}

	public void InitSmcMeter(SMCMeter smcMeter)
	{
		smcMeterInstance = smcMeter;
		smcMeter.SetSMC(GetCurrentSmcToken);
    }

	void CustomerSmcScore(Customer customer)
	{
		CustomerParameters.CharacterSmcType smcType = customer.Parameters.SmcType;

		// Type C customers give nothing; others get the reward of the first matching customer
		// class, scaled by BonusPerCustomerValueModifier and truncated, e.g. reward 10 with
		// modifier 1.5 gives 15.
		if (smcType == CustomerParameters.CharacterSmcType.C)
		{
			return;
		}

		SmcCustomerClass smcCustomerData = Instance.smcSettings.SmcCustomerClass.Find(o => o.CharacterSmcType == smcType);
		StartCoroutine(SpawnSmcParticle((int)(smcCustomerData.RewardPerCustomer * BonusPerCustomerValueModifier), customer.Character.GetBalloonAnchorPosition()));
	}

	public void EventSmcScore(PhoneObjective objective)
	{
		// Steps count from 1, so step n uses entry n-1 of SmcEventStepPoints; a step outside the
		// list is logged and ignored.
		int currentStep = objective.CurrentStep - 1;


		if (currentStep < 0 || currentStep > Instance.smcSettings.SmcEventStepPoints.Count-1)
		{
			Debug.LogError("You must add more Events steps to SmcSettings.");
			return;
		}

		var changeValue = smcSettings.SmcEventStepPoints[currentStep];
		// The bonus is added on top of the base, so with modifier 1 an entry of 20 gives 20 + 20 =
		// 40.
		changeValue += (int) (changeValue * BonusValueModifier);
		StartCoroutine(SpawnSmcParticle(changeValue, objective.gaugePoint.WorldPosition));
	}

	public void OnSmcScoreForObjective(BaseObjective objective)
	{
		var changeValue = objective.smcScoreForObjective;
		// Objectives worth zero or fewer points award nothing.
		if (changeValue > 0)
		{
			changeValue += (int) (changeValue * BonusValueModifier);
			StartCoroutine(SpawnSmcParticle(changeValue, objective.transform.position));
		}
	}

	public void AnySMCScore(Vector3 pos, int score)
	{
		
		StartCoroutine(SpawnSmcParticle(score, pos));
	}
	IEnumerator SpawnSmcParticle(int changeValue, Vector3 particleSpawnPoint)
	{
		// Without a meter there is no destination for the particle, so the award is dropped
		// entirely.
		if (smcMeterInstance == null)
		{
			yield break;
		}


        SmcParticleDestination destination = new SmcParticleDestination();
		destination.From = particleSpawnPoint;
		destination.To = smcMeterInstance.transform.position;
		GameEventSystem.Events.SmcParticleSpawn.Invoke(destination);

		// heartFXTravelDuration is divided by 1000, so it is read as milliseconds; the score
		// changes only after the particle's travel time.
		yield return new WaitForSeconds(ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration / 1000f);
		ChangeSmcValue(changeValue);
	}

	private void ChangeSmcValue(int changeValue)
	{
		// On the last tier with the score already at its MaxScore, further awards are ignored.
		if (IsMaxTier && SmcScore == Instance.smcSettings.SmcTiers[CurrentSmcTierIndex].MaxScore)
		{
			return;
		}

		SmcTier currentSmcTier = Instance.smcSettings.SmcTiers[CurrentSmcTierIndex];
		int newSmcScore = SmcScore + changeValue;

		// On the last tier the score is capped and changeValue cut to the amount actually added;
		// otherwise the tier advances by one while the full new score is kept. E.g. tiers of 100
		// and 250, score 90 plus 30 gives tier index 1, score 120 and token max 250. Only one tier
		// advances per call.
		if (newSmcScore >= currentSmcTier.MaxScore)
		{
			if (IsMaxTier)
			{
				newSmcScore = currentSmcTier.MaxScore;
				changeValue = Instance.smcSettings.SmcTiers[CurrentSmcTierIndex].MaxScore - SmcScore;
			}
			else
			{
				GameEventSystem.Events.OnStorybookPostUnlocked.Invoke(string.Empty);
				CurrentSmcTierIndex++;
				// The tier just completed is passed, hence the index minus one after the
				// increment.
				GameEventSystem.Events.OnTierLevelReached.Invoke(Instance.smcSettings.SmcTiers[CurrentSmcTierIndex - 1]);
				currentSmcTier = Instance.smcSettings.SmcTiers[CurrentSmcTierIndex];
			}
		}

		SmcScore = newSmcScore;

		SmcToken token = new SmcToken(SmcScore, currentSmcTier.MaxScore, changeValue, CurrentSmcTierIndex);
		GameEventSystem.Events.SmcValueUpdateEvent.Invoke(token);
	}

	/// <summary>
	/// True on the last tier, or past it if the saved index exceeds the list.
	/// </summary>
	bool IsMaxTier => CurrentSmcTierIndex >= Instance.smcSettings.SmcTiers.Count - 1;

	/// <summary>
	/// Snapshot with a change of 0, used to initialise the meter.
	/// </summary>
	public SmcToken GetCurrentSmcToken
	{
		get
		{
			var token = new SmcToken(
				   smcTotalValue: SmcScore,
		   maxTierValue: Instance.smcSettings.SmcTiers[CurrentSmcTierIndex].MaxScore,
		   currentTierIndex: CurrentSmcTierIndex);
			return token;
		}
	}

	public SmcTier GetCurrentTier => smcSettings.SmcTiers[CurrentSmcTierIndex];
	/// <summary>
	/// Returns null for an index outside the list.
	/// </summary>
	public SmcTier GetTierByIndex(int index) => index >= 0 && index <= smcSettings.SmcTiers.Count - 1 ? smcSettings.SmcTiers[index] : null;
	public SmcTier GetPreviousTier => CurrentSmcTierIndex > 0 ? smcSettings.SmcTiers[CurrentSmcTierIndex - 1] : null;

	/// <summary>
	/// 0 while on the first tier.
	/// </summary>
	public int GetPreviousTierMaxScore => GetPreviousTier != null ? GetPreviousTier.MaxScore : 0;

	/// <summary>
	/// A tier missing from the list returns 0, the same as the first tier.
	/// </summary>
	public int NumberOfTier(SmcTier tier)
    {
		if(smcSettings.SmcTiers.Contains(tier))
			return smcSettings.SmcTiers.IndexOf(tier);
		return 0;
    }

	[CheatFunction(CheatCategory.Debug, true)]
	public static void GetNextReward()
    {
		if (CineDirectorController.CinePlaying)
		{
			return;
		}
		// Adds exactly what the current tier still needs, e.g. score 90 of 100 adds 10, which
		// reaches MaxScore and advances the tier, or caps on the last tier.
		var changeValue = Instance.smcSettings.SmcTiers[Instance.CurrentSmcTierIndex].MaxScore - Instance.SmcScore;
		Instance.ChangeSmcValue(changeValue);
    }

	[CheatFunction(CheatCategory.Global, true)]
	public static void CheatAdd50SMC()
	{
		if (CineDirectorController.CinePlaying)
		{
			return;
		}
		Instance.ChangeSmcValue(50);
	}
	[CheatFunction(CheatCategory.Global, true)]
	public static void SetSMCTo(int smc)
    {
		if (CineDirectorController.CinePlaying)
		{
			return;
		}
		// Passes the difference, so a target below the current score lowers the score without
		// lowering the tier.
		Instance.ChangeSmcValue(smc - Instance.SmcScore);
	}


	/// <summary>
	/// Zeroes and saves score and tier, then sends the fresh token to the stored meter.
	/// </summary>
	public void ResetSmc()
	{
		SmcScore = 0;
		CurrentSmcTierIndex = 0;
		InitSmcMeter(smcMeterInstance);
	}
}

/// <summary>
/// SMC state sent to the meter and events: total score, the current tier's MaxScore, the amount
/// just added and the tier index.
/// </summary>
public class SmcToken
{
	public int SmcTotalValue;
	public int SmcChangedValue;
	public int MaxTierValue;
	public int CurrentTierIndex;

	public SmcToken(int smcTotalValue, int maxTierValue, int smcChangedValue = 0, int currentTierIndex = 0)
	{
		SmcTotalValue = smcTotalValue;
		MaxTierValue = maxTierValue;
		SmcChangedValue = smcChangedValue;
		CurrentTierIndex = currentTierIndex;
	}

}
