/*
 * Shows one shop upgrade entry: its preview sprite or instantiated composition, a coin or diamond
 * price, small bonus icons and a blocked, maxed, bonused or coming-soon state. Init or InitUnused
 * parents the entry and wires its button to one click handler. RefreshUI reads the upgrade from
 * the UpgradeInfo and chooses which state panels to show. Normal clicks go to the owning popup,
 * while locked and coming-soon clicks open a dialog that is kept until it is answered.
 * JustUpgradedFeedback and AnimateMaxed play the transitions after a purchase.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using System;

public class UpgradeItem : MonoBehaviour {

	public UpgradeInfo UpgradeInfo {
		get {
			return info;
		}
	}

	/// <summary>
	/// Reads the maxed state from whether the maxed panel is active, so it reflects whatever
	/// RefreshUI or SetMaxed last showed.
	/// </summary>
	public bool IsMaxed {
		get {
			return maxed.activeSelf;
		}
	}

	/// <summary>
	/// Counts as locked while either the blocked panel or the coming-soon (unused) panel is
	/// showing.
	/// </summary>
	public bool IsLocked {
		get {
			return blocked.activeSelf || unused.activeSelf;
		}
	}

    public List<ShopStat> ShopStats
    {
        get
        {
            // The list is created empty on first read, so a caller gets null only if null was
            // assigned through the setter.
            if (shopStats == null)
            {
                shopStats = new List<ShopStat>();
            }
            return shopStats;
        }

        set
        {
            shopStats = value;
        }
    }

    [Serializable]
	public class UpgradeItemBonusInfo
	{
		public GameObject parent;
		public Image iconImage;
	}

	[SerializeField]
	private Image upgradeImage;
    [FormerlySerializedAs("price")]
	[SerializeField]
	private TextMeshProUGUI coinsPrice;
    [SerializeField]
    private TextMeshProUGUI diamondsPrice;
    [SerializeField]
	private GameObject blocked;
	[SerializeField]
	private GameObject maxed;
    [SerializeField]
    private GameObject common;
    [SerializeField]
	private GameObject bonused;
    [SerializeField]
    private GameObject unused;
    [SerializeField]
	private RectTransform rect;
	[SerializeField]
	private Button button;
	[SerializeField]
	private List<UpgradeItemBonusInfo> bonuses;
	[SerializeField]
	private Pulse pulse;
	[SerializeField]
	private RectTransform scalingPanelRect;
	[SerializeField]
	private GameObject CoinsPanel;
	[SerializeField]
	private GameObject DiamondsPanel;
	[SerializeField]
	private GameObject unlockEffect;
	[SerializeField]
	private Image lockedIcon;

	[Header("LOCALIZATION")]
    [SerializeField]
    private string upgradeLockedTitleKey = "Upgrade is locked";
    [SerializeField]
    private string upgradeLockedKey = "This item upgrade is locked";
    [SerializeField]
    private string okKey = "Ok";

    [SerializeField]
    private string comingSoonTitleKey = "Upgrade is coming soon";
    [SerializeField]
    private string comingSoonKeyPopupKey = "This item upgrade is coming soon";

    private BuyUpgradeTabbedPopup popup;
	private ShopUpgrade shopUpgrade;
	private UpgradeInfo info;
	private BasePopupDialog lockedDialog;          
    private List<ShopStat> shopStats;
    private RectTransform previewInstance;

    /// <summary>
    /// Run this before Click, RefreshUI or the feedback methods, because they read info and popup.
    /// Each call adds one listener, either the locked or the normal handler. Local scale is reset
    /// to one after reparenting, because SetParent keeps the world transform by default and can
    /// rescale the entry.
    /// </summary>
    public void Init(UpgradeInfo itemInfo, Transform parent, BuyUpgradeTabbedPopup buyUpgradeTabbedPopup, bool blocked = false) {
		info = itemInfo;
		popup = buyUpgradeTabbedPopup;
		if (parent) {
			rect.SetParent(parent);
			rect.localScale = Vector3.one;
		}
		RefreshUI();
		if (blocked) {
			InitBlocked();
			button.onClick.AddListener(ClickLocked);
		} else {
			button.onClick.AddListener(Click);
		}
	}

	public void EnlargePanel() {
		// The scale grows by 0.05 on x and y with each call and the growth adds up, so three calls
		// take a scale of 1 to 1.15.
		scalingPanelRect.localScale += new Vector3(0.05f, 0.05f, 0);
	}

	public void RefreshUI() {		
		shopUpgrade = info.GetUpgrade();
		// Free upgrades hide both price panels before anything else runs.
		if (info.FreeUpgrade) {
			CoinsPanel.SetActive(false);
			DiamondsPanel.SetActive(false);
		}
		if (!info.IsMaxed()) {
			// The saved free-upgrade level, keyed by TierPopup.SmcUpgradePrefsKey plus the
			// upgrade's name, has to be loaded into info before asking whether the current level
			// is free. If it is free, only the bonused panel is shown, and pricing and bonuses are
			// skipped.
			var key = TierPopup.SmcUpgradePrefsKey + shopUpgrade.name;
			info.FreeUpgradeLevel = PlayerData.LoadInt(key, 0);
            SetImageOrComposition(upgradeImage, info.GetLastItemSpriteBefore(), shopUpgrade.shopPreviewCompositionBefore);
			
			if (info.IsCurrentLevelFreeUpgrade())
			{
				bonused.SetActive(true);
				return;
			}
		} else {
			// A maxed entry prefers the after sprite and composition and falls back to the before
			// ones when they are missing. SetMaxed repeats the same choice.
			var sprite = info.GetLastItemSpriteAfter() ? info.GetLastItemSpriteAfter() : info.GetLastItemSpriteBefore();
			var composition = shopUpgrade.shopPreviewCompositionAfter
                                  ? shopUpgrade.shopPreviewCompositionAfter
                                  : shopUpgrade.shopPreviewCompositionBefore;
            SetImageOrComposition(upgradeImage, sprite, composition);
            common.SetActive(false);
			maxed.SetActive(true);
			return;
		}

		if (!info.FreeUpgrade)
		{
            // A positive diamond price takes precedence and hides the coin panel; otherwise the
            // coin price is shown.
            if (shopUpgrade.diamondPrice > 0)
            {
                if (DiamondsPanel != null)
                {
                    DiamondsPanel.SetActive(true);
                }
                CoinsPanel.SetActive(false);
                diamondsPrice.text = shopUpgrade.diamondPrice.ToString();
            }
            else
            {
                if (DiamondsPanel != null)
                {
                    DiamondsPanel.SetActive(false);
                }
                CoinsPanel.SetActive(true);
                coinsPrice.text = shopUpgrade.price.ToString();
            }            
		}

		// Each bonus of the upgrade gets one icon slot. The first slot past the bonus count is
		// hidden and the loop stops there. For example, 3 slots and 1 bonus shows slot 0, hides
		// slot 1 and does not touch slot 2.
		for (int i = 0; i < bonuses.Count; i++) {
			if (i >= shopUpgrade.bonuses.Count) {
				bonuses[i].parent.SetActive(false);
				break;
			} else {
				bonuses[i].parent.SetActive(true);
			}

			Bonus bonus = shopUpgrade.bonuses[i];
			bonuses[i].iconImage.sprite = bonus.bonusIconSmall;
		}
	}

	/// <summary>
	/// Relies on shopUpgrade having been set by an earlier RefreshUI, because it does not reload
	/// the upgrade.
	/// </summary>
	private void SetMaxed() {
		var sprite = info.GetLastItemSpriteAfter() ? info.GetLastItemSpriteAfter() : info.GetLastItemSpriteBefore();
        var composition = shopUpgrade.shopPreviewCompositionAfter
                              ? shopUpgrade.shopPreviewCompositionAfter
                              : shopUpgrade.shopPreviewCompositionBefore;
        SetImageOrComposition(upgradeImage, sprite, composition);
        common.SetActive(false);
		maxed.SetActive(true);
	}

	/// <summary>
	/// A composition takes precedence over the sprite. It is instantiated as a child and the plain
	/// image is hidden; an instance from an earlier call is destroyed first.
	/// </summary>
	private void SetImageOrComposition(Image imag, Sprite sprite = null, RectTransform composition = null) {		
		if (previewInstance != null) {
			Destroy(previewInstance.gameObject);
			previewInstance = null;
		}
		if (composition != null) {
			var composInstance = Instantiate(composition, imag.rectTransform);
			previewInstance = composInstance;
			composInstance.anchoredPosition = Vector2.zero;
			composInstance.localScale = Vector3.one;
			imag.enabled = false;
		} else {
			imag.sprite = sprite;
			imag.enabled = true;
		}
	}

	public void SetBlock(bool block) {
		blocked.SetActive(block);
		button.interactable = !block;
	}

    /// <summary>
    /// Disables clicks without showing the blocked panel, so IsLocked stays false.
    /// </summary>
    public void SetInvisibleBlock() {
        button.interactable = false;
    }

	private void InitBlocked() {
		lockedIcon.gameObject.SetActive(true);
		blocked.SetActive(true);
		common.SetActive(false);
	}

    /// <summary>
    /// Used instead of Init for a slot that has no upgrade. It sets no info, shows the coming-soon
    /// panel and wires ClickUnused.
    /// </summary>
    public void InitUnused(Transform parent) {
        if (parent) {
            rect.SetParent(parent);
            rect.localScale = Vector3.one;
        }
        unused.SetActive(true);
        common.SetActive(false);
        button.onClick.AddListener(ClickUnused);
    }

	public void JustUpgradedFeedback(int delay) {
		StartCoroutine(UpgradeFeedbackCoroutine(delay));
	}

	/// <summary>
	/// Shows the maxed state and plays the purchase sound at once. After the given number of
	/// milliseconds it fires the success particles at this transform.
	/// </summary>
	private IEnumerator UpgradeFeedbackCoroutine(int delay) {
		SetMaxed();
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.shopPurchaseSFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
		yield return new WaitForMilliseconds(delay);
		GameEventSystem.Events.vfx.Invoke(new VFXPosition(transform, "minigameSuccessParticlesPool"));
	}	

	private void Click() {
		popup.ItemClicked(this, info);
	}	

	private void ClickLocked() {
        // The dialog reference works as a guard: while a dialog is open, further clicks do nothing
        // until OnLockedDialogAnswer clears it. The title and body go in as the stored key
        // strings, and only the button label is localized here.
        if (lockedDialog == null) {
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.CommonLockedClickSFX, ScriptableObjectSingleton<GameParameters>.Instance.worldMapAMG);
            lockedDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false, false, "Shop", false);
            lockedDialog.Init(OnLockedDialogAnswer, upgradeLockedTitleKey, upgradeLockedKey, new string[] { Localization.Localize("game_ok") });
        }
	}

    private void ClickUnused() {
        if (lockedDialog == null) {
            lockedDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false, false, "Shop", false);
            lockedDialog.Init(OnLockedDialogAnswer, comingSoonTitleKey, comingSoonKeyPopupKey, new string[] { Localization.Localize("game_ok") });
        }
    }

    private void OnLockedDialogAnswer(int answerIndex) {
		lockedDialog.Close();
		lockedDialog = null;
	}  
	
	public void AnimateMaxed() {
		StartCoroutine(MaxedCoroutine());
	}

	/// <summary>
	/// Hides the bonus marker and waits 0.4 s. It then briefly shows the common panel with the
	/// unlock effect, and after another 0.1 s switches to the maxed panel.
	/// </summary>
	private IEnumerator MaxedCoroutine() {
		bonused.SetActive(false);
		yield return new WaitForSeconds(0.4f);
        common.SetActive(true);
        maxed.SetActive(false);
		if (unlockEffect != null) {
			unlockEffect.SetActive(true);
		}
        yield return new WaitForSeconds(0.1f);
        common.SetActive(false);
        maxed.SetActive(true);
    }
}
