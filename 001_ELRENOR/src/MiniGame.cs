/*
 * Opens this mini-game's MiniGameWindow popup and hands the game to it. Before that, it records
 * whether the run is a challenge and resets the challenge score. Both cheats raise
 * aboutToOpenMinigame before opening. The luggage cheat also sets a luggage on the window by
 * reflection.
 */
using UnityEngine;
using System;
using ELRENOR;

/// <summary>
/// Mini-game.
/// </summary>
public class MiniGame : ResultGame 
{
	[SerializeField] private MiniGameWindow window;

	public Product Product;
	public bool InfiniteTime = false;
	[HideInInspector]
	public int SucceedEventScore = 0;		
	private int _challengeScore = 0;

	public bool isChallenge { get; private set; }

	public int FinalScore { get; set; }

    public override int GetMaxMoodGain()
	{
		return ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForMiniGame;
	}

	public MiniGameWindow GetWindow()
	{
		return window;
	}

	// CHEATS:
	[CheatFunction(CheatCategory.InGame, true)]
	public static void CheatLaunchMinigame(MiniGame gameToStart)
	{
		GameEventSystem.Events.aboutToOpenMinigame.Invoke(gameToStart);
		gameToStart.Run(null, false);
	}		
	[CheatFunction(CheatCategory.InGame,true)]
	static void LuggageMinigame(MiniGame gameToStart, Luggage luggage)
	{
		GameEventSystem.Events.aboutToOpenMinigame.Invoke(gameToStart);

		var window = PopupManager.PopWindow<MiniGameWindow>(gameToStart.window);
		
		// Looks up the field on the window's runtime type, so a private field declared only on a
		// base class is not found.
		var cheatLuggageField = window.GetType().GetField("cheatLuggage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		if(cheatLuggageField == null)
		{
			Destroy(window);

			CheatMessages.Display("Game "+gameToStart.name+" has no cheat luggage", 0);
			return;
		}
		
		// The luggage is set before InitMiniGameWindow, so it is already in place when the window
		// initialises.
		cheatLuggageField.SetValue(window, luggage);

		gameToStart.isChallenge = false;
		try
		{
			window.InitMiniGameWindow(gameToStart, null);
			GameEventSystem.Events.miniGameStarted.Invoke(gameToStart);
		} catch (Exception e)
		{
			// Errors from initialising or from raising miniGameStarted are only logged, and the
			// popup stays open.
			Debug.LogException(e);
		}
	
	}

	/// <summary>
	/// Run the specified mini-game for a given customer.
	/// </summary>
	/// <param name="customer">The customer that requested the mini-game.</param>
	public void Run(Customer customer, bool isChallenge, bool tutorial = false)
	{
		this.isChallenge = isChallenge;
		ChallengeScore = 0;

        // IsTutorial is assigned before InitMiniGameWindow, so it is set during initialisation.
        var window = PopupManager.PopWindow<MiniGameWindow>(this.window);
		window.IsTutorial = tutorial;
		window.InitMiniGameWindow(this, customer);
	}

	public int ChallengeScore {
		get {
			return _challengeScore;
		}
		set {
			_challengeScore = value;
		}
	}
}
