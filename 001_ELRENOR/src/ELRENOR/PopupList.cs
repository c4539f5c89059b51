/*
 * A ScriptableObject asset that holds references to popup and window types, so code can reach them
 * through one asset. Every field except Blocker carries the [BaseWindow] attribute. The GamePopups
 * and Achievements regions only group fields and have no effect on behavior.
 */
using LanriTec;
using ELRENOR;
using UnityEngine;
using Achievements;
using UnityEngine.SceneManagement;

namespace ELRENOR
{
    public class PopupList : ScriptableObject
    {
        [BaseWindow] public OverlayDialogPopup overlayDialogPopup;

        [BaseWindow] public CreditsPopup CreditsPopup;

        [BaseWindow] public BuyUpgradeTabbedPopup buyUpgradeTabbedPopup;

        [BaseWindow] public ShopBuyPopup ShopBuyPopup;

        [BaseWindow] public AchievementsPopup AchievementsPopup;

        [BaseWindow] public TierPopup TierPopup;

        [BaseWindow] public MainMenuWindow mainMenuWindow;

        [BaseWindow] public LanguageWindow languageWindow;

        [BaseWindow] public ProfileWindow profileWindow;

        [BaseWindow] public TMPInputDialog inputPopup;

        /// <summary>
        /// This field and dialogPopup further down have the same type, TMPPopupDialog, and are
        /// separate references that can point to different objects.
        /// </summary>
        [BaseWindow] public TMPPopupDialog dialogVerticalPopup;
        
        [BaseWindow] public PhoneSnapgram PhoneSnapgramPopup;

        [BaseWindow] public PhoneStorybook PhoneStorybookPopup;

        [BaseWindow] public PhoneTwinkle PhoneTwinklePopup;
        
        [BaseWindow] public PhoneTwinkleMessenger PhoneTwinkleMessengerPopup;

        [BaseWindow] public NewLocationPopup NewLocationPopup;

        [BaseWindow] public NewProductsPopup NewProductsPopup;

        [BaseWindow] public BuyGamePopup BuyGamePopup;

        /// <summary>
        /// The type is written out with its namespace because the field shares the SettingsMenu
        /// name.
        /// </summary>
        [BaseWindow] public SettingsMenu.SettingsMenu SettingsMenu;
        
        [BaseWindow] public DeleteDialogPopup DeleteDialogPopup;

        /// <summary>
        /// Unlike its neighbours, this field has no [BaseWindow] attribute.
        /// </summary>
        public UI_Blocker Blocker;
        #region GamePopups
        [BaseWindow] public PauseMenu pauseMenu;

        [BaseWindow] public EndOfShiftPopup endOfShiftPopup;

        [BaseWindow] public EndOfChallengePopup endOfChallengePopup;

        [BaseWindow] public BuyUpgradePopup buyUpgradePopup;

        [BaseWindow] public WorldMapLevelPopup worldMapLevelPopup;

        [BaseWindow] public WorldMapChallengePopup worldMapChallengePopup;

        [BaseWindow] public TMPPopupDialog dialogPopup;

        [BaseWindow] public StickerCollectionWindow stickerCollectionWindow;

        /// <summary>
        /// Each field is public, so it can be assigned on the asset and read by any holder of the
        /// asset.
        /// </summary>
        [BaseWindow] public PurchaseStickerPopup purchaseStickerPopup;
        #endregion //GamePopups
        #region Achievements
        [BaseWindow] public AchievementsWindow achievementsWindow;
        #endregion //Achievements
    }
}
