/*
 * Fills one text field with credits built from a serialized list of CreditInfo entries, once on
 * Start. Each entry contributes a localized heading, then its names one per line, then a blank
 * line. Closing the popup calls PellaNoPromotionWrapper.OnGameEndPostCredits after the base close.
 */
using System.Collections.Generic;
using ELRENOR;
using SettingsMenu;
using TMPro;
using UnityEngine;

public class CreditsPopup : PopupBaseWindow
{
    [SerializeField] private TextMeshProUGUI creditsText;

    [SerializeField]
    private List<SettingsMenu.CreditInfo> creditInfos = new List<SettingsMenu.CreditInfo>();

    private void Start()
    {
        DrawCredits();
    }

    public override void OnClosed()
    {
        base.OnClosed();
        // Nothing follows the credits, so nothing waits for the promotion to close.
        PellaNoPromotionWrapper.OnGameEndPostCredits(() => { });
    }

    private void DrawCredits()
    {
        string creditsTextString = string.Empty;
        foreach (CreditInfo creditInfo in creditInfos)
        {
            string localizedCreditName = Localization.Localize(creditInfo.CreditLocaKey);

            // When Config reports a collector's edition, the heading for "credits_39" is replaced
            // by the localized "credits_39_BF" text.
            if (creditInfo.CreditLocaKey == "credits_39" && PersistentSingleton<Config>.Instance.isCollectorsEdition)
            {
                localizedCreditName = Localization.Localize("credits_39_BF");
            }

            // An entry with heading "Art" and names A and B adds "Art\nA\nB\n\n".
            creditsTextString += localizedCreditName + "\n";

            foreach (string name in creditInfo.Names)
            {
                creditsTextString += name + "\n";
            }

            creditsTextString += "\n";
        }

        creditsText.text = creditsTextString;
    }
}
