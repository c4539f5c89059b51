using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup a world map level node opens: the level's number and location, and what the player
/// has reached in it. Play opens the shop of the level's location over this popup, and the shop's
/// play button starts the level; playButtonBlocker keeps Play from opening a second shop until
/// that shop closes.
/// </summary>
public class WorldMapLevelPopup : PopupBaseWindow
{
    public static bool playButtonBlocker;

    [SerializeField] private TextMeshProUGUI levelNumberText;
    [SerializeField] private TextMeshProUGUI locationNameText;
    [SerializeField] private TextMeshProUGUI bestScoreText;
    [SerializeField] private GameObject[] stars;
    [SerializeField] private GameObject mouseHolder;
    [SerializeField] private GameObject mouseFound;
    [SerializeField] private GameObject objectiveHolder;
    [SerializeField] private GameObject objectiveFound;
    [SerializeField] private Button playButton;

    private LevelBalancing balancing;

    protected override void Awake()
    {
        base.Awake();
        playButton.onClick.AddListener(OnPlayButtonClicked);
    }

    /// <summary>
    /// A level never played has no result yet and shows no stars and nothing found.
    /// </summary>
    public void InitWithBalancing(LevelBalancing balancing, ScoreSystem.LevelResult levelResult)
    {
        this.balancing = balancing;

        levelNumberText.text = balancing.levelNumber.ToString();
        locationNameText.text = Localization.Localize(balancing.location.shopUpgradeId);

        int starsReached = levelResult != null ? levelResult.starsReached : 0;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < starsReached);
        }

        bestScoreText.text = levelResult != null ? levelResult.bestScore.ToString() : "0";

        mouseHolder.SetActive(balancing.hasMouse);
        mouseFound.SetActive(levelResult != null && levelResult.mouseFound);
        objectiveHolder.SetActive(balancing.HasObjective());
        objectiveFound.SetActive(levelResult != null && levelResult.objectiveCompleted);
    }

    private void OnPlayButtonClicked()
    {
        if (playButtonBlocker)
            return;

        playButtonBlocker = true;

        var shopPopup = PopupManager.PopWindow<BuyUpgradeTabbedPopup>(PopupManager.popupList.buyUpgradeTabbedPopup);
        shopPopup.InitShopPopup(balancing, null, true);
    }
}
