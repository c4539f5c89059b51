/*
 * Runs the information-device minigame. Init asks the preset for displayCount flights and picks
 * one at random as the customer's. It clones the hidden template into one FlightButton per flight,
 * fills the customer pass with the chosen flight, then reveals the buttons one at a time. A click
 * on the matching index plays the correct animation, raises progress and completion, then disables
 * every button, shows the hall and finishes after two delays. A wrong click plays the error
 * animation and costs a fraction of the time.
 */
using System;
using System.Collections;
using ELRENOR;
using UnityEngine;

namespace InformationDevice
{
    public class InformationDeviceMiniGame : MiniGameWindow
    {
        [Header("Values to choose from")]
        [SerializeField] private Destination[] destinations;
        [SerializeField] private BoardTime[]   boardTimes;

        [SerializeField] private FlightButton buttonTemplate;
        [SerializeField] private FlightButton customerPass;
        private DeviceMinigamePreset selectedGame;
        /// <summary>
        /// This is both an index into the chosen flights and a button index, because button i is
        /// given flight i.
        /// </summary>
        private int              customerDestinationIndex;
        private FlightButton[]   buttons;

        /// <summary>
        /// Given in milliseconds, like showVictoryDuration.
        /// </summary>
        [SerializeField] private int showHallDelay     = 500;
        [SerializeField] private int showVictoryDuration = 1000;

        public override Type PresetType => typeof(DeviceMinigamePreset);

        public override void OnClosed()
        {
            // Destroys the clones made during init, which requires InitMiniGameWindow to have run.
            for (int i = 0; i < buttons.Length; i++)
            {
                Destroy(buttons[i].gameObject);
            }
            base.OnClosed();
        }

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            selectedGame = BaseInit<DeviceMinigamePreset, BaseMinigameState<InformationDeviceMiniGame>, InformationDeviceMiniGame>(owner, customer);
            var usedFlights = selectedGame.ChooseDestinations(destinations, boardTimes);
            customerDestinationIndex = UnityEngine.Random.Range(0, usedFlights.Count);
            
            buttons = new FlightButton[selectedGame.displayCount];
            // The template is hidden so that clones start inactive and ShowButtons can reveal them
            // in order.
            buttonTemplate.gameObject.SetActive(false);
            for (int i = 0; i < usedFlights.Count; i++)
            {
                buttons[i] = Instantiate(buttonTemplate, buttonTemplate.transform.parent);
                buttonTemplate.SetButtonEnable(true);
                buttons[i].Initialize(i, usedFlights[i], this);
            }
            customerPass.HideHall();
            customerPass.Initialize(customerDestinationIndex, usedFlights[customerDestinationIndex], this);
            gameDuration = selectedGame.gameDuration;

            StartCoroutine(ShowButtons());
        }

        private IEnumerator ShowButtons()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].gameObject.SetActive(true);
                // showButtonDelay is in milliseconds, so 100 gives 0.1 s between reveals.
                yield return new WaitForSeconds((float) selectedGame.showButtonDelay / 1000);
            }
        }

        public void OnButtonClicked(int buttonIndex)
        {
            if (buttonIndex == customerDestinationIndex)
            {
                buttons[buttonIndex].Correct();
                StartCoroutine(WinTheGame());
                // Progress and completion are raised at the moment of the click. OnGameFinished
                // waits for the WinTheGame coroutine.
                GameEventSystem.Events.miniGameProgress.Invoke(owner);
                OnGameCompleted();
            }
            else
            {
                buttons[buttonIndex].Error();
                // A wrong click leaves the other buttons active, so the player can keep trying.
                LooseTime(selectedGame.timeLostPerMistake);
            }
        }

        private IEnumerator WinTheGame()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].SetButtonEnable(false);
            }
            base.stopUpdate = true;
            // With the defaults 500 and 1000, the hall appears 0.5 s after the win and
            // OnGameFinished runs about 1.5 s after the click.
            yield return new WaitForSeconds((float)showHallDelay/1000);
            customerPass.ShowHall();
            yield return new WaitForSeconds((float)showVictoryDuration/1000);
            OnGameFinished();
        }
    }
}
