/*
 * Shows the tier-up popup. It first reveals the previous tier and grants that tier's free shop
 * upgrade, then swaps to the current tier with confetti and, at most once, a two-balloon upgrade
 * tutorial. Init runs after the popup is enabled; it freezes the scene and starts InitSequence,
 * which pauses the level scheduler a second after the swap. A click on the screen either opens the
 * upgrade shop for the previous tier's reward or just closes the popup, and OnDisable restores the
 * clock and the scene only when no reward was shown.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;
using ELRENOR;
using UnityEngine.UI;

public class TierPopup : PopupBaseWindow
{
    [SerializeField] private TextMeshProUGUI tierTitleText;
    [SerializeField] private TextMeshProUGUI tierLevelText;
    [SerializeField] private TextMeshProUGUI likesToCompleteText;
    [SerializeField] private TextMeshProUGUI rewardDescriptionText;

    [SerializeField] private TierIcon tierIcon;
    [SerializeField] private Image ellasImage;

    [SerializeField] private Image tierRewardImage;

    [SerializeField] private FillImage smcGaugeFillImage;

    [SerializeField] private AnimationCurve scoreFillCurve;
    [SerializeField] private float scoreFillSpeed;

    [SerializeField] private GameObject decoCover;
    [SerializeField] private CanvasGroup scoreGroup;
    [SerializeField] private CanvasGroup rewardGroup;
    [SerializeField] private CanvasGroup buttonGoToShopCanvasGroup;

    [SerializeField] private UITutorialBalloon tapBalloon;
    [SerializeField] private UITutorialBalloon upgardeBalloon;
    [SerializeField] private RectTransform backgroundRect;

    [SerializeField] private Button tutorialTapButton;
    private bool tutorialMode;

    public bool DisplayReward { get; private set; }

    private SmcTier currentTier;
    private SmcTier previousTier;

    public static string SmcUpgradePrefsKey = "smc_upgrade_";
    public static string SmcTutorialPrefsKey = "smc_tutorial";

    private void OnEnable()
    {
        // A running cinematic is paused so that it stops while the popup is open.
        if (CineDirectorController.CinePlaying)
        {
            CineDirectorController.Instance.Director.Pause();
        }
        using (GameEventSystem.Context(this))
        {
            EventHolder evs = GameEventSystem.Events;
            // If the level ends while the popup is up, the popup is force-closed; OnDisable
            // removes this listener.
            evs.levelFinished.AddListener(ForceClose);
        }
        animator.Play("Opened");
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        // With a reward the shop it opens gives the level its clock and the scene its animation
        // back as it closes; without one the popup gives them back as it goes.
        if (!DisplayReward)
        {
            PauseGame(false);
            GameEventSystem.Events.freezeSceneOnOverlayDialog.Invoke(false);
        }
    }

    public void Init()
    {
        currentTier = SmcManager.Instance.GetCurrentTier;
        previousTier = SmcManager.Instance.GetPreviousTier;
        // A reward exists only if the tier just left has a reward sprite; this decides which close
        // path OnScreenClicked and OnDisable take.
        DisplayReward = previousTier.RewardSprite != null;
        int tutorialPref = PlayerData.LoadInt(SmcTutorialPrefsKey, 0);
        // Tutorial mode needs the tutorial key to be unset and the current tier to be numbered 1.
        // The key is saved right after for any tier, so only the first popup ever has the chance.
        tutorialMode = tutorialPref <= 0 && currentTier.Number == 1;
        Shop.Instance.ShiftFreeUpgrade = tutorialMode;

        PlayerData.SaveInt(SmcTutorialPrefsKey, 1);

        StartCoroutine(InitSequence());

        GameEventSystem.Events.freezeSceneOnOverlayDialog.Invoke(true);
    }

    private void PauseGame(bool pause)
    {
        // Unity's null check on the singleton lets this run where no LevelScheduler exists.
        if (Singleton<LevelScheduler>.Instance)
        {
            Singleton<LevelScheduler>.Instance.PausedInUi = pause;
        }
    }
    private IEnumerator InitSequence()
    {
        // The previous tier is shown first; the description and reward image are never switched to
        // the current tier afterwards.
        tierTitleText.text = previousTier.NameLocal;
        rewardDescriptionText.text = previousTier.DescriptionLocal;
        tierIcon.Init(previousTier.TierSprite);
        tierRewardImage.sprite = previousTier.RewardSprite;
        if (previousTier.ShopUpgrade != null)
        {
            // The per-upgrade key records that this tier's free upgrade was granted.
            PlayerData.SaveInt(SmcUpgradePrefsKey + previousTier.ShopUpgrade.name, 1);
            previousTier.ShopUpgrade.ReachFreeUpgrade();

        }
        yield return new WaitForSeconds(0.3f);

        tierTitleText.text = currentTier.NameLocal;
        tierIcon.Init(currentTier.TierSprite);
        tierIcon.AnimationFeedback();
        GameEventSystem.Events.ConfettiParticleSpawn.Invoke();
        if (tutorialMode)
        {
            StartCoroutine(StartTutorial());
        }
        yield return new WaitForSeconds(1);
        // The level clock stops only after the one-second wait for the animations.
        PauseGame(true);
    }

    private IEnumerator StartTutorial()
    {
        // Gives the tier animation three seconds before the tap balloon appears; tapping
        // tutorialTapButton then swaps it for the upgrade balloon.
        yield return new WaitForSeconds(3);
        tutorialTapButton.onClick.AddListener(ShowTipBalloon);
        tapBalloon.Init();
    }

    private void ShowTipBalloon()
    {
        tapBalloon.Close();
        upgardeBalloon.Init();
    }

    private IEnumerator LikesCounting(float min, float max, float speed)
    {

        float diff = max - min;
        float count = min;

        while (++count <= max)
        {
            likesToCompleteText.text = count.ToString();
            yield return new WaitForSeconds(1 / (diff * speed));
        }
    }

    private IEnumerator FillScoreWithAnimation()
    {
        float fill = 0;
        while (1 - fill > 0.05f)
        {
            fill += scoreFillSpeed * Time.deltaTime;
            smcGaugeFillImage.Fill(scoreFillCurve.Evaluate(fill));
            yield return new WaitForEndOfFrame();
        }
        smcGaugeFillImage.Fill(1);
    }

    public void OnScreenClicked()
    {
        if (DisplayReward)
        {
            // With a reward, the upgrade shop opens on the previous tier's ShopUpgrade before this
            // popup closes.
            var buyPopup = PopupManager.PopWindow<BuyUpgradeTabbedPopup>(PopupManager.popupList.buyUpgradeTabbedPopup, false, false, string.Empty, false);
            buyPopup.InitShopPopup(null, previousTier.ShopUpgrade, false);
        }
        Close();
    }

    public override void OnOpened()
    {
        GameEventSystem.Events.phoneOpened.Invoke();
        base.OnOpened();
    }

    public override void Close()
    {
        // phoneClosed pairs with the phoneOpened sent in OnOpened.
        GameEventSystem.Events.phoneClosed.Invoke();
        base.Close();
    }
}
