/*
 * Runs a clipboard mini-game made of stacked sheets. Init builds one ClipboardList for each
 * PaperInfo, puts a CheckInNode on each of its sign places, and activates only the first page's
 * nodes. Each click moves the pen and plays a checkmark sound. When every node on the current page
 * is checked, a slider appears after half a second. Finishing the swipe ends the game on the last
 * page; otherwise the page flies away and the next one becomes active. OnGameFinished scores
 * hearts from the remaining time, and on failure it can send the customer to the exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;

public class ClipboardMinigameWindow : MiniGameWindow
{
    private Type _presetType;
    public override Type PresetType { get { return typeof(ClipboardMinigamePreset); } }

    private ClipboardMinigamePreset selectedGame { get; set; }

    [Header("Clipboard")]
    [SerializeField]
    private CheckInNode CheckInNodePrefab;

    [SerializeField]
    private float checkBoxShiftYValue;

    /// <summary>
    /// A running index reads these anchors in order across all pages, so the list needs at least
    /// the total node count of every paper; papers with 2 and 3 nodes use indices 0 to 4.
    /// </summary>
    [SerializeField]
    private List<RectTransform> checkBoxPositions;

    [SerializeField] private MinigameSlider slider;

    [SerializeField] private ClipboardPenHolder penHolder;

    [SerializeField] private GameObject sliderGo;

    [SerializeField]
    private ClipboardList listPrefab;

    [SerializeField]
    private RectTransform listPlace;

    [SerializeField]
    private Vector2 listShiftVector;

    [SerializeField] private bool isAngryExitOnFail;

    private ClipboardPage currentPage;
    private Customer currentCustomer;

    /// <summary>
    /// Holds the pages not yet swiped away; the current page is taken from the front of this list.
    /// </summary>
    private List<ClipboardPage> papers = new List<ClipboardPage>();

    public override void InitMiniGameWindow(MiniGame owner, Customer customer)
    {
        this.selectedGame = this.BaseInit<ClipboardMinigamePreset, ClipboardState, ClipboardMinigameWindow>(owner, customer);
        this.currentCustomer = customer;
        Init();
    }

    public void Init()
    {
        {
            int shiftValuesIndex = 0;
            for (int paperInfoIndex = 0; paperInfoIndex < selectedGame.Papers.Count; paperInfoIndex++)
            {
                var current = selectedGame.Papers[paperInfoIndex];
                var nodeCount = current.NodeCount;

                var list = Instantiate(listPrefab, listPlace);
                list.Init(nodeCount);
                // Each new sheet becomes the first sibling and draws behind the earlier sheets, so
                // sheet 0 ends on top.
                list.Rect.SetAsFirstSibling();
                // Sheet n is offset n times the shift vector; index 2 with (5, -5) adds (10, -10).
                list.Rect.anchoredPosition += listShiftVector * paperInfoIndex;
                var nodes = new List<CheckInNode>();

                for (int i = 0; i < nodeCount; i++)
                {
                    var node = Instantiate(CheckInNodePrefab, list.SignPlaces[i]);
                    // Re-parents the check box onto the next shared anchor and zeroes its
                    // position; the index carries on from the previous page.
                    node.ShiftCheckBox(checkBoxPositions[shiftValuesIndex++]);
                    node.Rect.anchoredPosition = Vector2.zero;

                    // Moves the sign and the check-in box onto this sign place, the sign 40 units
                    // right of it.
                    node.ShiftMarks(list.SignPlaces[i]);
                    nodes.Add(node);
                }

                var page = new ClipboardPage()
                {
                    List = list,
                    Nodes = nodes
                };

                this.papers.Add(page);
            }

            // Papers must hold at least one entry, because First throws on an empty list.
            this.currentPage = this.papers.First();
            // Only the current page's nodes get Init, so the buttons on later pages have no
            // listener until their page comes up.
            currentPage.Init(this);
            this.ShowHint();
        }
    }

    public override void NodeClick(CheckInNode node)
    {
        Events.closeMinigameHint.Invoke();
        this.penHolder.ShowPointer(node.CheckInBoxRect.position, false); //! No long sign so it is always short 
        SFXSingletonPlayer.StaticPlay(GameParameters.Instance.MinigameCheckmarkSFX, GameParameters.Instance.miniGameAMG);
        // Nodes are never removed here, so AllNodesChecked scans the whole page after every click.
        if (currentPage.AllNodesChecked)
        {
            StartCoroutine(EnableSlider());
        }
    }

    private IEnumerator EnableSlider()
    {
        yield return new WaitForSeconds(0.5f);
        sliderGo.SetActive(true);
        // EndSwipe is handed to the slider as its callback.
        this.slider.Initialize(EndSwipe);
    }

    private void EndSwipe()
    {
        // A page leaves the list only in the coroutine, so a count under 2 means the current page
        // is the last one; the game ends without a fly-away.
        if (papers.Count < 2)
        {
            OnGameFinished();
            return;
        }
        StartCoroutine(EndSwipeCoroutine());
    }

    private IEnumerator EndSwipeCoroutine()
    {
        this.currentPage.List.FlyAway();
        // The page is removed before the wait; after 0.5 s the next page is taken from the front.
        papers.Remove(currentPage);
        sliderGo.SetActive(false);
        // Hides the signs on the departing page.
        this.currentPage.Nodes.ForEach(n => n.DisableSign());

        yield return new WaitForSeconds(0.5f);
        // EndSwipe only starts this coroutine with at least two pages, so one page is still left
        // here; the null check keeps an empty list harmless.
        this.currentPage = this.papers.FirstOrDefault();
        if (this.currentPage != null)
        {
            this.currentPage.Init(this);
        }
    }

    public override void OnGameFinished()
    {
        stopUpdate = true;

        // Uses the same heart count as the check window; heartsTimes {10, 20} with timeLeft 15
        // gives 1.
        int succeedResult = cheatMinigameSuccess ? heartsTimes.Length : heartsTimes.Count(aHeartTime => aHeartTime < timeLeft);

        int bonusScore = 0;
        if (succeedResult > 0)
        {
            if (selectedGame.scoreForHeart.Count <= 0)
            {
                Debug.LogErrorFormat("Score for heart are not assigned in minigamePreset {0}", selectedGame);
                // With no heart scores set, the method returns early and the window stays open.
                return;
            }

            // One heart reads scoreForHeart[0].
            bonusScore = selectedGame.scoreForHeart[succeedResult - 1];
            owner.SucceedEventScore = succeedResult;
            // Here the success event fires on every scored finish, without a preset flag.
            Events.miniGameSuccess.Invoke(succeedResult);
        }
        else
        {
            OnGameFailed(owner.FinalScore);
            // On failure, an angry exit clears the customer's queued states, sends the customer to
            // the exit and returns the hero to idle.
            if (isAngryExitOnFail)
            {
                currentCustomer.ClearStateQueue();
                currentCustomer.MoveToExit(false);
                Hero.Instance.ToIdleState();
            }
        }

        // bonusScore is still 0 after a failure.
        owner.FinalScore = bonusScore;
        this.Close();
        ELRENOR.GameEventSystem.Events.miniGameFinished.Invoke(owner);
    }

    /// <summary>
    /// Pairs a sheet's view with the nodes placed on it.
    /// </summary>
    private class ClipboardPage
    {
        public ClipboardList List;
        public List<CheckInNode> Nodes;

        public void Init(MiniGameWindow miniGame)
        {
            foreach (var node in this.Nodes)
            {
                node.Init(miniGame);
            }
        }

        /// <summary>
        /// Returns true for a page with no nodes, because the loop has nothing to reject.
        /// </summary>
        public bool AllNodesChecked
        {
            get
            {
                foreach (var node in Nodes)
                {
                    if (!node.Checked)
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
