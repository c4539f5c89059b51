/*
 * Money vault restock button. Finishing work on it launches resultGame as a mini-game and blocks
 * the vault. If that mini-game ends with a positive SucceedEventScore, the heart count picks a
 * normal or bonus restock amount and restock events fire; otherwise the vault unblocks with
 * nothing restocked. OnMoneyIncome then resets the gauge and unblocks the vault, either at once
 * for autorestock or after the door animation and dollar-sign spin.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class VaultRestocker : RestockButton {
    /// <summary>
    /// Static, so it applies to every vault; any value above zero switches restocks to
    /// BonusRestockAmount.
    /// </summary>
    public static int MoneyRestockBonus = 0;

    [SerializeField] StartGame resultGame;
    [SerializeField] ProductButton cash;
    [SerializeField] public List<float> percentSubtractionsForMinigameHearts;
    [SerializeField] LimeCutRestocker.RestockForHearts[] restockForHears;

    [SerializeField] public Sprite openDoorSprite, closedDoorSprite;
    [SerializeField] public SpriteRenderer renderer;

    [SerializeField] public Sprite fillerRedSprite, fillerGreenSprite;

    [SerializeField] public Image fillGauge;
    [SerializeField] public GameObject canvas;

    [SerializeField] public RectTransform dollarSign;
    [SerializeField] public float dollarRotateTiming;

    string minigamePlayed;
    bool blocked;
    float vaultFilling;

    protected override void OnEnable() {

        base.OnEnable();

        using (GameEventSystem.Context(this)) {
            var events = GameEventSystem.Events;
            events.miniGameFinished.AddListener(OnMinigameFinished);
            events.startOfShift.AddListener(InitWorkGauge);
        }
    }

    void InitWorkGauge(LevelComposition lc) {
        vaultFilling = 1f;
    }

    void SetWorkGaugeFilling(int minigameHearts) {
    }

    void OnMinigameFinished(MiniGame minigame) {

        // Matches against the prefab name stored when this vault launched the game, so results
        // from other mini-games are ignored; a score of zero counts as failure.
        if (minigamePlayed == minigame.name && minigame.SucceedEventScore > 0) {

            var rest = restockForHears.FirstOrDefault(x => x.Hearts == minigame.SucceedEventScore);

            // If no entry exists for the heart count, quantity keeps whatever value it last had.
            if (rest != null)
                restock.quantity = MoneyRestockBonus > 0 ? rest.BonusRestockAmount : rest.RestockAmount;

            GameEventSystem.Events.restock.Invoke(restock);
            GameEventSystem.Events.vaultNeedsRestock.Invoke();

            SetWorkGaugeFilling(minigame.SucceedEventScore);
        }
        else {
            restock.quantity = 0;
            blocked = false;
        }

    }

    protected override void OnWorkFinished(GameButton theItemButton) {

        // blocked stays true from launch until a failed result or OnMoneyIncome clears it, so the
        // mini-game cannot be launched twice.
        if (theItemButton != this || blocked) return;


        blocked = true;

        var startGame = resultGame;
        StartGameWithClient aGame = new StartGameWithClient();
        aGame.gameToStart = startGame;
        minigamePlayed = startGame.gamePrefab.name;
        aGame.Execute(false, false);

        fillGauge.sprite = fillerRedSprite;
    }

    public override void OnClicked() {

        // A full cash stack is checked first, so it reports a mistake even while the vault is
        // blocked.
        if (cash.CurrentQuantity == cash.maxQuantity) {
            Hero.Instance.FakeMistake();
            cash.FlickBlink();
            return;
        }

        if (blocked) {
            ErrorBlink();
            return;
        }

        OnClickedSFX();
        GameEventSystem.Events.gameButtonClicked.Invoke(this);
        GameEventSystem.Events.restockClicked.Invoke(this);
    }

    public void OnMoneyIncome(bool autorestock) {

        if (!autorestock) {
            canvas.gameObject.SetActive(false);
            renderer.sprite = openDoorSprite;

            CustomInvoke.Invoke(this, () => {
                renderer.sprite = closedDoorSprite;
                canvas.gameObject.SetActive(true);
                RotateSign();
            }, 2000);

        }
        else {
            blocked = false;
        }


        vaultFilling = 1f;
        fillGauge.fillAmount = vaultFilling;

        fillGauge.sprite = fillerGreenSprite;
    }

    void RotateSign() {

        fillGauge.gameObject.SetActive(false);

        // Spins the dollar sign from 0 to 360 degrees over dollarRotateTiming with the gauge
        // hidden; the vault unblocks and flashes green only when the spin completes.
        LeanTween.value(gameObject, (float value) => {
            dollarSign.localEulerAngles = new Vector3(0, 0, value);
        }, 0, 360, dollarRotateTiming).setOnComplete(() => {
            blocked = false;
            CustomFlick();
            fillGauge.gameObject.SetActive(true);
        });
    }

    void CustomFlick() {
	    materialControler.BlinkTint(Color.green, 2, 500);
    }
}
