/*
 * Game-specific cheat manager that decides which cheat categories are shown and supplies a
 * TakeOffCallBuilder to build cheat calls. The Instance getter creates a GameObject named "Cheat"
 * holding this component the first time it is read, and keeps it across scene loads. UnlockAll
 * unlocks levels, shop upgrades and phone app buttons.
 */
using ELRENOR;
using UnityEngine;

public class CheatManager : BaseCheatManager
{
    static CheatManager instance;

    protected override bool ShouldShowCategory(CheatCategory category)
    {
        switch (category)
        {
            case CheatCategory.Time:
            case CheatCategory.Global:
            case CheatCategory.Debug:
            case CheatCategory.Data:
            {
                return true;
            }
        // In-game cheats are shown only while a LevelScheduler singleton instance exists.
        case CheatCategory.InGame:
        {
            return Singleton<LevelScheduler>.Instance != null;
        }
        default:
        {
            // Any category not listed above throws.
            throw new System.ArgumentOutOfRangeException("category", category, null);
        }
        }
    }

    #region Singleton

    void Start()
    {
        // Throws when a different CheatManager is already stored as the instance.
        if (instance && instance != this)
        {
            throw new System.Exception("instance already existing");
        }
    }

    protected override CallBuilder GetBuilder(CheatInfo cheatInfo)
    {
        return new TakeOffCallBuilder(cheatInfo);
    }

    public static CheatManager Instance
    {
        get
        {
            // Unity's object truth test also treats a destroyed instance as missing, so a new one
            // is created then.
            if (!instance)
            {
                var managerObject = new GameObject("Cheat");
                instance = managerObject.AddComponent<CheatManager>();
                DontDestroyOnLoad(managerObject);
            }

            return instance;
        }
    }

    #endregion

    [CheatFunction(CheatCategory.Debug)]
    public static void UnlockAll()
    {
        WorldMapDayButton_UI.UnlockAllLevels();
        UpgradeInfo.UnlockAllShopUpgrades();
        PhoneAppButton.UnlockPhoneAppButtons();
    }
}
