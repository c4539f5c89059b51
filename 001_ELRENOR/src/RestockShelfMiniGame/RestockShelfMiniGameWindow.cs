/*
 * Sets up the restock window. BaseInit selects the DragMinigamePreset, the container spawns its
 * items, and the drag actions stay cleared until a state installs its own.
 */
using DragMiniGame;
using ELRENOR;
using UnityEngine;

namespace RestockShelfMiniGame
{
    public class RestockShelfMinigameWindow : DragMinigameWindow
    {
        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            selectedGame = BaseInit<DragMinigamePreset, RestockShelfState, DragMinigameWindow>(owner, customer);
            objectContainer.Init(selectedGame);
            SetNoDragAction();
        }
    }
}
