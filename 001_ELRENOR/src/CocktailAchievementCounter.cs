/*
 * Records, in saved player data, each cocktail type and decoration type the player makes, as one
 * comma-joined string. It raises cocktailTypeCreatedForFirstTime the first time a name is added.
 * Listeners are registered under a context on enable and all removed on disable.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;

public class CocktailAchievementCounter : MonoBehaviour {
	string cocktailTypesStr;

	void OnEnable() {
		using(Context(this)) {
			var events = Events;
			events.cocktailCreated.AddListener(OnCocktailCreated);
			events.decoApplied.AddListener(OnCocktailCreated);
		}

		LoadCocktailTypesCreated();
	}
	
	void OnDisable() {
		UnregisterFromAllEvents(this);
	}

	void LoadCocktailTypesCreated() {
		cocktailTypesStr = PlayerData.LoadString("Cocktail_type_created", string.Empty);
	}

	void OnCocktailCreated(CoctailController.CoctailType coctailType) {
		// The cached string is checked first, and after saving it is reloaded so that a repeat of
		// the same type does not raise the event again.
		if(!cocktailTypesStr.Contains(coctailType.ToString())) {
			string cocktailTypes = PlayerData.LoadString("Cocktail_type_created", string.Empty);
			PlayerData.SaveString("Cocktail_type_created", cocktailTypes + "," + coctailType.ToString());
			LoadCocktailTypesCreated();

			Events.cocktailTypeCreatedForFirstTime.Invoke();
		}
	}
	void OnCocktailCreated(DecorGameButton.DecoButtonType decoType) {
		if(!cocktailTypesStr.Contains(decoType.ToString())) {
			string cocktailTypes = PlayerData.LoadString("Cocktail_type_created", string.Empty);
			PlayerData.SaveString("Cocktail_type_created", cocktailTypes + "," + decoType.ToString());
			LoadCocktailTypesCreated();

			Events.cocktailTypeCreatedForFirstTime.Invoke();
		}
	}
}
