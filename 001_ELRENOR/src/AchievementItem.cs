/*
 * Builds one achievement tile. Init parents it under the given container, titles it from its
 * 1-based number, wires the button and starts a coroutine that staggers even-numbered tiles once
 * layout has run. A click on a locked tile opens one locked dialog, which is held in lockedDialog
 * until its answer closes it.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;

public class AchievementItem : MonoBehaviour
{
    [SerializeField] private Image achievementImage;
    [SerializeField] private TextMeshProUGUI achievementTitle;
    [SerializeField] private RectTransform rect;
    [SerializeField] private Button button;
    [SerializeField] private RectTransform achieventHolder;
    public ScrollObject ScrollObject;
    private BasePopupDialog lockedDialog;
    private bool locked;
    private int number;

    public void Init(Transform parent, AchievementsPopup achievementsPopup, int number)
    {
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        this.number = number;
        achievementTitle.text = "Achievement #" + number;
        button.onClick.AddListener(Click);
        StartCoroutine(SetPositionings());
    }

    //Протухшее решение для очередной шахматки с Unity Layout
    private IEnumerator SetPositionings()
    {
        // Waiting one frame lets the layout set rect.sizeDelta before it is read here.
        yield return null;
        // Even tiles drop the holder to the bottom of the tile. A 300-high tile with a 200-high
        // holder puts the holder at y -100.
        if (number % 2 == 0)
        {
            achieventHolder.anchoredPosition = new Vector2(achieventHolder.anchoredPosition.x,
                -(rect.sizeDelta.y - achieventHolder.sizeDelta.y));
        }
    }

    private void Click()
    {
        if (locked)
        {
            ClickLocked();
            return;
        }
    }

    private void ClickLocked()
    {
        // The guard stops repeated clicks from stacking dialogs. OnLockedDialogAnswer clears the
        // field, so the next click opens a fresh dialog.
        if (lockedDialog == null)
        {
            lockedDialog = PopupManager.PopWindow<TMPPopupDialog>(
                PopupManager.popupList.dialogPopup, false, false, "Shop");   
            lockedDialog.Init(OnLockedDialogAnswer, "Achievement is locked", "This achievement is locked",
                new string[] { Localization.Localize("game_ok") });
        }

    }
    
    private void OnLockedDialogAnswer(int answerIndex)
    {
        lockedDialog.Close();
        lockedDialog = null;
    }
}
