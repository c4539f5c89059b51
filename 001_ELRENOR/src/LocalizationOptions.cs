/*
 * Switches the game's current language through the Localization singleton. The button handler
 * picks one of the supported languages at random, and three static functions marked as global
 * cheats set Chinese, English or French directly.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

public class LocalizationOptions : MonoBehaviour {
	public void OnButtonPressed() {
		var localization = ScriptableObjectSingleton<Localization>.Instance;
		localization.CurrentLanguage = localization.supportedLanguages.GetElementAtRandomIndex();
	}
	[CheatFunction(CheatCategory.Global)]
	public static void ChineseLanguage() {
		var localization = ScriptableObjectSingleton<Localization>.Instance;
		localization.CurrentLanguage = SystemLanguage.Chinese;
	}
	[CheatFunction(CheatCategory.Global)]
	public static void EnglishLanguage() {
		var localization = ScriptableObjectSingleton<Localization>.Instance;
		localization.CurrentLanguage = SystemLanguage.English;
	}
	[CheatFunction(CheatCategory.Global)]
	public static void FrenchLanguage() {
		var localization = ScriptableObjectSingleton<Localization>.Instance;
		localization.CurrentLanguage = SystemLanguage.French;
	}
}
