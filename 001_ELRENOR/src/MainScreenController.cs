/*
 * Runs the world map screen, where chapters of level nodes are browsed, scrolled and focused, and
 * phone app popups are opened. Start initializes every chapter's node container, reopens the last
 * played chapter and starts the map music. Each chapter's level nodes live in its own container
 * and are reparented into the shared nodesContent while that chapter is open. Overscrolling the
 * node strip past either end borrows the adjacent chapter's nodes into nodesContentPreview beside
 * it, and scrolling further switches chapter by sliding both strips and swapping the two
 * RectTransforms. The last played chapter and the level within each chapter are stored through
 * PlayerData, and the static Instance is set only while the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LanriTec;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainScreenController : ELRENORMono
{
    [SerializeField]
    private List<ChapterInfo> chapters;
    [SerializeField]
    private TextMeshProUGUI chapterText;
    [SerializeField]
    private MainScreenScroll mainScreenScroll;
    [SerializeField]
    private HorizontalScroll chapterScroll;
    [SerializeField]
    private Animator swipeHintAnimator;
    [SerializeField]
    private float chapterTextSlideTime = 0.5f;
    [SerializeField]
    private GameObject levelChaptersContent;
    [SerializeField]
    private ScrollRect levelChaptersScroll;
    [SerializeField]
    private LevelBalancing defaultShopBalancing;
    [SerializeField]
    private TwinkleChat defaultTwinkleChat;
    [SerializeField]
    private RectTransform canvasRootScaler;
    [SerializeField]
    private ScrollRect levelNodesScroll;
    [SerializeField]
    private GridLayoutGroup containerGrid;
    [SerializeField]
    private Animator chapterTextAnimator;
    [SerializeField]
    private CanvasGroup hudCanvasGroup;
    [SerializeField]
    private CanvasGroup chaptersControlCanvasGroup;
    /// <summary>
    /// Assigned in OnEnable and cleared in OnDisable; the static SetLastPlayedLevelAndChapter reads
    /// CurrentChapter through it, so it must be called while a controller is enabled.
    /// </summary>
    public static MainScreenController Instance;
    [SerializeField]
    private CanvasGroup phoneAppsCanvasGroup;

    [SerializeField]
    private UITutorialBalloon storyBookTutorialBalloon;
    /// <summary>
    /// X offset inside the scroll viewport that FocusOnLevelNode lines the chosen node up against
    /// before clamping.
    /// </summary>
    [SerializeField]
    private float nodeCenterPostionX = 595f;
    /// <summary>
    /// Per-second lerp factor; Update multiplies it by deltaTime and caps the result at 1, so a
    /// long frame snaps straight to the target.
    /// </summary>
    [SerializeField]
    private float nodeCenterDecelerationRate = 1f;
    [SerializeField]
    private LevelBalancing lastLevel;
    [SerializeField]
    private BackgroundColorCycler backgroundColorCycler;

    /// <summary>
    /// Read only by ChangeHotelImageStart, which treats a missing value as chapter 1.
    /// </summary>
    private const string MAINSCREEN_CHAPTER_VALUE = "mainscreeen_chapter_value";
    /// <summary>
    /// 1-based; every lookup into chapters subtracts 1.
    /// </summary>
    private int currentChapter;

    /// <summary>
    /// The chapter number is appended, so each chapter keeps its own last played level from 1 to
    /// 10.
    /// </summary>
    private const string LAST_LEVEL_PLAYED_KEY = "mainscreen_last_played_level_in_chapter_";
    private const string LAST_CHAPTER_PLAYED_KEY = "mainscreen_last_played_chapter";

    [SerializeField]
    private LevelBalancing storybookTutorUnlockAfter;
    public bool IsSnapgramTutor;
    private const string STORYBOOK_TUTOR_SHOWED = "storybook_tutorial_showed";

    [SerializeField]
    private Music MapMusic;
    [SerializeField]
    private RectTransform nodesContent;
    [SerializeField]
    private RectTransform nodesContentPreview;
    [SerializeField]
    private bool forcePaywall = true;
    /// <summary>
    /// How far past the normalized 0 to 1 range the node scroll must be dragged to switch chapter;
    /// with 0.22 the switch fires above 1.22 or below -0.22.
    /// </summary>
    [SerializeField]
    private float scrollPreviewThreshold = 0.22f;
    private bool lerping = false;
    /// <summary>
    /// Chapter shown before the latest OpenChapter call; FillScrollCoroutine returns nodes to this
    /// chapter's container, and the preview swap hands it to previewChapter.
    /// </summary>
    private int prevChapter = -1;
    /// <summary>
    /// Chapter whose nodes are currently parked in nodesContentPreview, so SetNodesPreview(None)
    /// knows which container gets them back.
    /// </summary>
    private int previewChapter = -1;
    /// <summary>
    /// Taken from nodesContent in Awake and made non-interactable while an animated focus lerp
    /// runs.
    /// </summary>
    private CanvasGroup contentCanvasGroup;
    private Vector2 lerpTo = Vector2.zero;
    /// <summary>
    /// One-shot callback run when the next animated focus lerp reaches its target, then cleared.
    /// </summary>
    private System.Action levelNodeFocusCallback;
    /// <summary>
    /// Balancings of the nodes in nodesContent, in sibling order; both fill coroutines rebuild it
    /// from scratch.
    /// </summary>
    private List<LevelBalancing> levelBalancingsForCurrentChapter;
    private PreviewType currentPreviewType;
    [HideInInspector]
    public bool backButtonBlock;
    [SerializeField]
    private PhoneAppButton storybook;
    /// <summary>
    /// Starts as chapter 1's exterior so ChangeHotelImage skips the Show call when chapter 1 is
    /// opened first.
    /// </summary>
    private HotelExterior currentHotelExterior;
    /// <summary>
    /// While true Update does nothing, which stops the overscroll check from firing again until a
    /// chapter switch finishes.
    /// </summary>
    private bool blocked;
    [SerializeField]
    private List<HomeScreenTutorial> homeScreenTutorials;

    #region Properties
    public int CurrentChapter { get { return currentChapter; } }
    public bool ForcePaywall { get { return forcePaywall; } }
    public LevelBalancing LastLevel { get { return lastLevel; } }
    #endregion

    #region Monobehaivor

    private void OnEnable () {
        Instance = this;

        // Listeners are added inside a context keyed on this, which pairs with
        // UnregisterFromAllEvents(this) in OnDisable.
        using (GameEventSystem.Context(this)) {
            GameEventSystem.Events.pauseClicked.AddListener(PauseClick);
            GameEventSystem.Events.phoneClosed.AddListener(ClosePhoneApp);
            GameEventSystem.Events.firstResultPlayed.AddListener(OnLevelPlayed);
            GameEventSystem.Events.localizationChanged.AddListener(LanguageChanged);
        }

        // The first drag of the main screen scroll hides the swipe hint.
        mainScreenScroll.OnDragged += HideSwipeHint;
    }

    private void PauseClick () {
        PauseMenu.OnPauseClicked (false);
    }

    private void OnDisable () {
        GameEventSystem.UnregisterFromAllEvents (this);

        mainScreenScroll.OnDragged -= HideSwipeHint;

        if (Instance != null) {
            Instance = null;
        }

        // Stops the homescreen ambience that PlayMusic started.
        if (SFXSingletonPlayer.Instance) {
            SFXSingletonPlayer.Instance.Stop (ScriptableObjectSingleton<GameParameters>.Instance.HomescreenAmbienceSFX);
        }
    }

    private void Awake () {
        // nodesContent must carry a CanvasGroup, and chapters must hold at least one entry.
        contentCanvasGroup = nodesContent.GetComponent<CanvasGroup> ();
        currentHotelExterior = chapters[0].hotelExterior;
    }

    private void Start () {


        // Containers are initialized before OpenChapter starts moving their children into
        // nodesContent.
        foreach (ChapterInfo chapter in chapters)
        {
            chapter.LevelNodesContainer.Init();
        }

        // Setting currentChapter first makes OpenChapter record prevChapter as the same chapter,
        // so FillScrollCoroutine does not try to return nodes to chapters[prevChapter - 1] while
        // prevChapter is still -1.
        currentChapter = GetLastPlayedChapter();

        OpenChapter (currentChapter, true);
        UpdatePhoneApps ();

        PlayMusic ();

        // The map goes on without waiting for the main menu's promotion to close.
        PellaNoPromotionWrapper.OnMainMenu (() => { });
    }

    private void PlayMusic () {
        MusicManager.Instance.Play (MapMusic, true);
        SFXSingletonPlayer.Instance.Play (ScriptableObjectSingleton<GameParameters>.Instance.HomescreenAmbienceSFX, ScriptableObjectSingleton<GameParameters>.Instance.worldMapAmbienceAMG);
    }

    private void InitPhoneApps () {
        PhonePopup ph = PopupManager.PopWindow<PhoneSnapgram>(PopupManager.popupList.PhoneSnapgramPopup, false);
        ph.Init (true);
        ph.Close ();
        ph = PopupManager.PopWindow<PhoneStorybook>(PopupManager.popupList.PhoneStorybookPopup, false);
        ph.Init (true);
        ph.Close ();
        ph = PopupManager.PopWindow<PhoneTwinkle>(PopupManager.popupList.PhoneTwinklePopup, false);
        ph.Init (true);
        ph.Close ();
    }

    private void Update () {
        if (blocked) {
            return;
        }

        if (lerping) {
            // With a rate of 1 at 60 fps, each frame covers about 1.7 percent of the remaining
            // distance.
            float velocity = Mathf.Min (this.nodeCenterDecelerationRate * Time.deltaTime, 1f);
            nodesContent.anchoredPosition = Vector2.Lerp (nodesContent.anchoredPosition, lerpTo, velocity);
            // Once closer than about 0.7 units the content snaps exactly onto the target; zeroing
            // the scroll velocity stops ScrollRect inertia from carrying it away again.
            if ((nodesContent.anchoredPosition - lerpTo).sqrMagnitude < 0.5f) {
                nodesContent.anchoredPosition = lerpTo;
                lerping = false;
                levelNodesScroll.velocity = Vector2.zero;
                if (levelNodeFocusCallback != null) {
                    levelNodeFocusCallback ();
                }
                levelNodeFocusCallback = null;
                contentCanvasGroup.interactable = true;
            }
        }

        // The normalized position leaves the 0 to 1 range only while the content is pulled past an
        // end.
        float position = levelNodesScroll.horizontalNormalizedPosition;

        // Between 1.01 and the threshold only the right preview shows; beyond it the scroll is
        // disabled and blocked set before NextChapter, so the switch starts once per drag.
        if (position > 1.01f) {
            SetNodesPreview (PreviewType.Right);
            if (position > 1f + scrollPreviewThreshold) {
                blocked = true;
                levelNodesScroll.enabled = false;
                NextChapter (true);
            }
        } else if (position < -0.01f) {
            SetNodesPreview (PreviewType.Left);
            if (position < -scrollPreviewThreshold) {
                blocked = true;
                levelNodesScroll.enabled = false;
                PrevChapter (true);
            }
        } else {
            // Back inside the range, any borrowed preview nodes go home to their chapter.
            SetNodesPreview (PreviewType.None);
        }

        UpdateNodesPreview ();
    }

    /// <summary>
    /// Besides the canvas groups this also sets blocked, so disabling controls freezes the Update
    /// lerp and overscroll checks too.
    /// </summary>
    public void SetInteractableChaptersControl (bool interactable, bool includeNodeScroll = false) {
        this.blocked = !interactable;
        this.chaptersControlCanvasGroup.interactable = interactable;
        this.phoneAppsCanvasGroup.interactable = interactable;
        if (includeNodeScroll) {
            levelNodesScroll.enabled = interactable;
        }
    }
    #endregion

    #region Nodes preview

    private void SetNodesPreview(PreviewType previewType) {
        // Reparenting happens only when the preview type changes; since currentPreviewType starts
        // as None, early None calls return here before previewChapter, still -1, is used.
        if (previewType == currentPreviewType)
            return;

        currentPreviewType = previewType;

        if (currentPreviewType == PreviewType.None) {
            RectTransform src = chapters[previewChapter - 1].LevelNodesContainer.GetComponent<RectTransform>();
            // Walking from the last child and moving each to first sibling keeps the nodes in
            // their original order in the target container.
            for (int i = nodesContentPreview.childCount - 1; i >= 0; i--) {
                Transform t = nodesContentPreview.GetChild(i);
                t.SetParent(src);
                t.SetAsFirstSibling();
            }
            nodesContentPreview.gameObject.SetActive(false);
            return;
        }

        // Chapters wrap as in OpenChapter, so Left from chapter 1 previews the last chapter and
        // Right from the last chapter previews chapter 1.
        previewChapter = (currentPreviewType == PreviewType.Left
            ? (currentChapter == 1 ? chapters.Count : currentChapter - 1)
            : (currentChapter == chapters.Count ? 1 : currentChapter + 1));

        RectTransform src2 = chapters[previewChapter - 1].LevelNodesContainer.GetComponent<RectTransform>();
        for (int i = src2.childCount - 1; i >= 0; i--) {
            Transform t = src2.GetChild(i);
            t.SetParent(nodesContentPreview);
            // X is kept and Y zeroed so the nodes sit in a row inside the preview strip.
            t.localPosition = new Vector3(t.localPosition.x, 0, 0);
            t.SetAsFirstSibling();
        }
        nodesContentPreview.gameObject.SetActive(true);
    }

    private void UpdateNodesPreview() {
        if (!nodesContentPreview.gameObject.activeSelf)
            return;
        if (currentPreviewType == PreviewType.Left) {
            // The preview strip sits exactly one content width to the left or right of
            // nodesContent and follows it while dragging.
            nodesContentPreview.anchoredPosition = new Vector2(nodesContent.anchoredPosition.x - nodesContent.sizeDelta.x, nodesContentPreview.anchoredPosition.y);
        }
        else if (currentPreviewType == PreviewType.Right) {
            nodesContentPreview.anchoredPosition = new Vector2(nodesContent.anchoredPosition.x + nodesContent.sizeDelta.x, nodesContentPreview.anchoredPosition.y);
        }
    }
    #endregion

    private IEnumerator FillScrollCoroutine (int centerLevelNumber) {
        levelBalancingsForCurrentChapter = new List<LevelBalancing>();

        // On an actual chapter change the previous chapter's nodes go back to their own container
        // first.
        if (prevChapter != currentChapter) {
            RectTransform src = chapters[prevChapter - 1].LevelNodesContainer.GetComponent<RectTransform>();
            for (int i = nodesContent.childCount - 1; i >= 0; i--) {
                Transform t = nodesContent.GetChild(i);
                t.SetParent(src);
                t.SetAsFirstSibling();
            }
        }

        RectTransform currentChapterParent = chapters[currentChapter - 1].LevelNodesContainer.GetComponent<RectTransform>();
        for (int i = currentChapterParent.childCount - 1; i >= 0; i--) {
            Transform t = currentChapterParent.GetChild(i);
            t.SetParent(nodesContent);
            t.localPosition = new Vector3(t.localPosition.x, 0, 0);
            t.SetAsFirstSibling();

            // Iterating backward with Insert(0) leaves the list in the same order as the nodes.
            levelBalancingsForCurrentChapter.Insert(0, t.GetComponent<WorldMapDayButton_UI>().GetBalancing());
        }

        // The content is reset to the start with no leftover velocity before the new chapter is
        // positioned.
        levelNodesScroll.content.localPosition = Vector3.zero;
        levelNodesScroll.velocity = Vector2.zero;

        // One frame passes before FocusOnLevelNode, which reads nodesContent.sizeDelta for its
        // clamp.
        yield return null;

        FocusOnLevelNode (centerLevelNumber);
    }

    private IEnumerator FillScrollFromPreviewCoroutine (int centerLevelNumber, bool fromLeft) {
        levelBalancingsForCurrentChapter = new List<LevelBalancing>();

        float scrollSize = levelNodesScroll.GetComponent<RectTransform>().sizeDelta.x;
        // Over 0.35 s, coming from the left pushes the old strip off to the right (x = viewport
        // width) and brings the preview in with its right edge at the viewport's right edge;
        // otherwise the old strip moves one width to the left and the preview lands at x = 0.
        LeanTween.moveX(nodesContent, fromLeft ? scrollSize : -nodesContent.sizeDelta.x, 0.35f);
        LeanTween.moveX(nodesContentPreview, fromLeft ? -nodesContentPreview.sizeDelta.x + scrollSize : 0f, 0.35f).setOnComplete(() => {
            // After the swap the former preview is the scroll content; setting previewChapter to
            // prevChapter lets SetNodesPreview(None) send the old chapter's nodes, now in
            // nodesContentPreview, back to that chapter's container.
            RectTransform tmp = nodesContent;
            nodesContent = nodesContentPreview;
            nodesContentPreview = tmp;
            levelNodesScroll.content = nodesContent;
            levelNodesScroll.enabled = true;
            previewChapter = prevChapter;
            SetNodesPreview(PreviewType.None);
            blocked = false;
            for (int i = nodesContent.childCount - 1; i >= 0; i--) {
                Transform t = nodesContent.GetChild(i);
                levelBalancingsForCurrentChapter.Insert(0, t.GetComponent<WorldMapDayButton_UI>().GetBalancing());
            }
        });

        yield return null;
    }

    private void FocusOnLevelNode (int centerLevelNumber, bool animating = false) {

        // No refocus while a home screen tutorial plays, or on the call where CheckGameEnd opens
        // the end popup.
        if (IsTutorialPlaying())
            return;

        if (CheckGameEnd()) {
            return;
        }

        CloseTutorial();

        // Most negative x the content can take, where its right edge meets the viewport's right
        // edge.
        float left = levelNodesScroll.GetComponent<RectTransform>().sizeDelta.x - nodesContent.sizeDelta.x;
        // The node's right edge lies n * cellSize + (n - 1) * spacing from the strip start; with
        // cell 200, spacing 50 and n = 3 that is 700, giving 595 - 700 = -105, then clamped into
        // [left, 0].
        Vector2 pos = new Vector2(Mathf.Clamp(nodeCenterPostionX - (centerLevelNumber * containerGrid.cellSize.x + (centerLevelNumber - 1) * containerGrid.spacing.x), left, 0), nodesContent.anchoredPosition.y);

        if (!animating) {
            nodesContent.anchoredPosition = pos;
        } else {
            lerping = true;
            lerpTo = pos;
            contentCanvasGroup.interactable = false;
        }
    }

    public bool IsTutorialPlaying() {
        foreach (HomeScreenTutorial tutorial in homeScreenTutorials) {
            if (tutorial.TutorialPlaying()) {
                return true;
            }
        }
        return false;
    }

    private void CloseTutorial() {
        foreach (HomeScreenTutorial tutorial in homeScreenTutorials) {
            tutorial.CloseLastTutorial();
        }
    }


    private void StopTutorial() {
        foreach (HomeScreenTutorial tutorial in homeScreenTutorials) {
            tutorial.SetTutorialPlaying(false);
        }
    }

    /// <summary>
    /// Returns true only on the first call after the last level has a result; the saved flag makes
    /// every later call return false, and the credits popup opens through the wrapper's callback.
    /// </summary>
    private bool CheckGameEnd() {
        
        var isGameEnd = ScoreSystem.HasLevelResult(this.lastLevel);
        if (isGameEnd) {
            if (PlayerData.LoadInt("map_gameend_popup_showed", 0) == 0) {
	            PellaNoPromotionWrapper.OnGameEndPreCredits (() => PopupManager.PopWindow<CreditsPopup> (PopupManager.popupList.CreditsPopup));
                PlayerData.SaveInt("map_gameend_popup_showed", 1);
                return true;
            } else {
                return false;
            }
        } else {
            return false;
        }
    }

    public void OnChapterClick (int chapter) {
        // After a 0.1 s delay the chapter's levels are activated, and OpenChapter follows 0.1 s
        // later.
        StartCoroutine(ChapterClickCoroutine(0.1f, chapter));
    }

    public void OnLevelClick (int levelNumber) {
        StopTutorial();
        CloseTutorial();
        FocusOnLevelNode(levelNumber, true);
    }

    /// <summary>
    /// A later call replaces an earlier callback that has not yet run.
    /// </summary>
    public void SetLevelNodeFocusFeedback (System.Action feedback) {
        levelNodeFocusCallback = feedback;
    }

    private void OnLevelPlayed (LevelBalancing arg0) {
        int lastLevelInChapter = GetLastPlayedLevelInChapter(currentChapter);

        // Moves focus to the node after the last played one, e.g. last played 4 focuses 5; at 10
        // nothing moves.
        if(lastLevelInChapter < 10)
            FocusOnLevelNode(Mathf.Clamp(lastLevelInChapter + 1, 1, 10), true);
    }

    public void ToChapterScreen () {
        // The chapter list scrolls to index currentChapter - 2, floored at 0, so chapters 1 and 2
        // both show from index 0 and chapter 4 from index 2.
        chapterScroll.MoveScrollToIndexInsta(System.Math.Max(currentChapter - 2, 0));
        mainScreenScroll.LerpToPosition(1);
    }

    public void PrevChapter(bool fromPreview = false) {
        // May pass 0 or chapters.Count + 1; OpenChapter wraps these.
        StartCoroutine(OpenChapterAnimatedCoroutine(currentChapter - 1, fromPreview));
    }

    public void NextChapter(bool fromPreview = false) {
        StartCoroutine(OpenChapterAnimatedCoroutine(currentChapter + 1, fromPreview));
    }

    public void ToLevelScreen () {
        OpenChapter(currentChapter);
    }

    public static void SetLastPlayedLevelAndChapter(LevelBalancing levelBalancing) {
        SetLastPlayedChapter(MainScreenController.Instance.CurrentChapter);
        SetLastPlayedLevelInChapter(levelBalancing);
    }

    public static int GetLastPlayedLevelInChapter (int chapter) {
        return PlayerData.LoadInt (LAST_LEVEL_PLAYED_KEY + chapter.ToString (), 1);
    }

    public static void SetLastPlayedLevelInChapter (LevelBalancing levelBalancing) {
        // Levels are numbered across chapters in blocks of ten: 23 is level 3 of chapter 3, while
        // 20 gives remainder 0 and becomes level 10 of chapter 2.
        int levelInChapter = levelBalancing.levelNumber % 10;
        int chapter = levelBalancing.levelNumber / 10 + 1;
        if (levelInChapter == 0){
            levelInChapter = 10;
            chapter--;
        }
        PlayerData.SaveInt (LAST_LEVEL_PLAYED_KEY + chapter.ToString (), levelInChapter);
    }

    public static int GetLastPlayedChapter() {
        return PlayerData.LoadInt(LAST_CHAPTER_PLAYED_KEY, 1);
    }

    public static void SetLastPlayedChapter(int chapter) {
        PlayerData.SaveInt(LAST_CHAPTER_PLAYED_KEY, chapter);
    }

    private IEnumerator ChapterClickCoroutine (float delaySec, int chapter) {
        yield return new WaitForSeconds(delaySec);

        StartCoroutine(ActivateLevelsForChapter(chapter));
        yield return new WaitForSeconds(0.1f);
  
        OpenChapter(chapter);
    }

    private IEnumerator OpenChapterAnimatedCoroutine (int chapter, bool fromPreview = false) {
        // +1 when moving to a higher chapter number; the new label enters from that side and the
        // old one leaves on the other.
        float right = chapter > currentChapter ? 1f : -1f;

        chaptersControlCanvasGroup.interactable = false;

        RectTransform newChapterTextRect = Instantiate(chapterText.GetComponent<RectTransform>(), chapterText.transform.parent);
        newChapterTextRect.anchoredPosition = new Vector2(right * 500f, newChapterTextRect.anchoredPosition.y);
        LeanTween.moveX(newChapterTextRect, 0f, chapterTextSlideTime);
        LeanTween.moveX(chapterText.GetComponent<RectTransform>(), -right * 500f, chapterTextSlideTime).setDestroyOnComplete(true);
        // The clone replaces chapterText, so later text writes reach the label that stays; the old
        // one is destroyed when its tween ends.
        chapterText = newChapterTextRect.GetComponent<TextMeshProUGUI>();

        yield return null;

        OpenChapter(chapter, false, fromPreview);
        
        // Chapter controls come back only after the label slide plus 0.1 s.
        yield return new WaitForSeconds(chapterTextSlideTime + 0.1f);
        chaptersControlCanvasGroup.interactable = true;
    }

    private void LanguageChanged(){
        string local = Localization.Localize("worldMap_chapter");
        chapterText.text = string.Format("{0} {1}", local, currentChapter);
        chapterText.GetComponent<LocalizedFontOverrider>().OnLocalizationLoaded();
    }

    public void OpenChapter (int chapter, bool init = false, bool fromPreview = false) {

        // Wraps around: 0 opens the last chapter and chapters.Count + 1 opens chapter 1.
        if (chapter < 1) {
            chapter = chapters.Count;
        } else if (chapter > chapters.Count) {
            chapter = 1;
        }

        // prevChapter has to be captured before currentChapter changes, since both fill coroutines
        // depend on it.
        prevChapter = currentChapter;
        currentChapter = chapter;

        string local = Localization.Localize("worldMap_chapter");

        chapterText.text = string.Format("{0} {1}", local, chapter);

        int levelNumber = GetLastPlayedLevelInChapter(currentChapter);

        if (fromPreview) {
            // Moving to a lower chapter means the new one came from the left preview; the 1 to 6
            // and 6 to 1 pairs are flipped explicitly to match the wrapping preview direction.
            bool fromLeft = currentChapter < prevChapter;
            if (currentChapter == 6 && prevChapter == 1)
                fromLeft = true;
            if (currentChapter == 1 && prevChapter == 6)
                fromLeft = false;
            StartCoroutine(FillScrollFromPreviewCoroutine(levelNumber, fromLeft));
        }
        else
            StartCoroutine(FillScrollCoroutine(levelNumber));
        // The hotel image changes without animation only on the first open from Start.
        ChangeHotelImage(currentChapter - 1, !init);

        if(init)
            backgroundColorCycler.SetColors(chapters[currentChapter-1].Colors, true);
        else
            backgroundColorCycler.SetColors(chapters[currentChapter - 1].Colors);

        // Shown once: after the unlock level has a result, while the saved flag is unset and the
        // tier index is 1; the balloon's callback opens the storybook.
        if (ScoreSystem.HasLevelResult(storybookTutorUnlockAfter) && PlayerData.LoadInt(STORYBOOK_TUTOR_SHOWED, 0) == 0 && SmcManager.Instance.CurrentSmcTierIndex == 1) {
            IsSnapgramTutor = true;
            storyBookTutorialBalloon.Init(OpenStorybook);
            PlayerData.SaveInt(STORYBOOK_TUTOR_SHOWED, 1);
        }
    }

    private void SetBackroundColor (Color color) {
    }

    private void OpenStorybook () {
        OnStorybookButtonPressed(storybook);
    }

    private IEnumerator ActivateLevelsForChapter (int chapter) {
        // Only the chosen chapter's container stays active; the scroll is reset one frame later.
        for (int i = 0; i < chapters.Count; ++i) {
            chapters[i].LevelNodesContainer.gameObject.SetActive(i == chapter - 1);
            if (i == chapter - 1) {
                chapters[i].LevelNodesContainer.Show();
            }
        }

        yield return null;

        levelChaptersContent.transform.localPosition = Vector3.zero;
        levelChaptersScroll.horizontalNormalizedPosition = 0f;
    }

	public void OnSettingsButtonPressed()
	{
		if (VFXManager.Instance != null)
		{
			VFXManager.Instance.StopAllVFX();
		}

		// VFX are stopped before the first location loads.
		LevelsManifest.Instance.LoadFirstLocation();
	}

	public void OnAchievementsButtonPressed()
	{
		AchievementsPopup achievementsPopup = PopupManager.PopWindow<AchievementsPopup>(PopupManager.popupList.AchievementsPopup);
		achievementsPopup.Init();
	}

	public void OnShopButtonPressed (PhoneAppButton phoneAppButton) {
        StartCoroutine(OpenPhoneApp(PhonePopup.PhoneApp.Shop, phoneAppButton));
    }

    public void OnTwinkleButtonPressed (PhoneAppButton phoneAppButton) {
        StartCoroutine(OpenPhoneApp(PhonePopup.PhoneApp.Twinkle, phoneAppButton));
    }

    public void OnSnapgramButtonPressed (PhoneAppButton phoneAppButton) {
        StartCoroutine(OpenPhoneApp(PhonePopup.PhoneApp.Snapgram, phoneAppButton));
    }

    public void OnStorybookButtonPressed (PhoneAppButton phoneAppButton) {
        if (IsSnapgramTutor) {
            storyBookTutorialBalloon.Close();
        }
        StartCoroutine(OpenPhoneApp(PhonePopup.PhoneApp.Storybook, phoneAppButton));
    }
    
    #region SCROLL HINT
    private IEnumerator ShowSwipeHint () {
        yield return new WaitForSeconds(1f);
        if (swipeHintAnimator != null) {
            swipeHintAnimator.SetBool("show", true);
        }
    }

    private void HideSwipeHint () {
        if (swipeHintAnimator != null) {
            swipeHintAnimator.SetBool("show", false);
        }
    }
    #endregion

    private IEnumerator OpenPhoneApp (PhonePopup.PhoneApp app, PhoneAppButton phoneAppButton) {
        // HUD input stays off until the phoneClosed event runs ClosePhoneApp; backButtonBlock is
        // not cleared here.
        backButtonBlock = true;
        hudCanvasGroup.interactable = false;

        Vector2 pivot = phoneAppButton.ScreenPivot;

        // Stored in milliseconds; 500 becomes 0.5 s, and the open animation then runs 0.35 s.
        float animationTime = ScriptableObjectSingleton<GameParameters>.Instance.phoneAppOpeningAnimationTime / 1000f;

        yield return new WaitForSeconds(0f * animationTime);

        PhonePopup phone = null;

        switch (app) {
            case PhonePopup.PhoneApp.Twinkle:
				phone = PopupManager.PopWindow<PhoneTwinkle>(PopupManager.popupList.PhoneTwinklePopup);
                phone.Init(true);
                break;
            case PhonePopup.PhoneApp.Storybook:
				phone = PopupManager.PopWindow<PhoneStorybook>(PopupManager.popupList.PhoneStorybookPopup);
                phone.Init(true);
                break;
            case PhonePopup.PhoneApp.Snapgram:
				phone = PopupManager.PopWindow<PhoneSnapgram>(PopupManager.popupList.PhoneSnapgramPopup);
                phone.Init(true);
                phone.AnimateNewItems(phoneAppButton.NotificationCount);
                break;
            case PhonePopup.PhoneApp.Shop:
                // With notifications pending, the shop opens on the most recently unlocked item;
                // otherwise on the default balancing's upgrade.
                string open = (phoneAppButton.NotificationCount > 0 ? Shop.Instance.GetMostRecentlyUnlockedItem().LocationUpgradeId : defaultShopBalancing.location.shopUpgradeId);
                Shop.Instance.InitShop(open);
                BuyUpgradeTabbedPopup shopPopup = PopupManager.PopWindow<BuyUpgradeTabbedPopup>(PopupManager.popupList.buyUpgradeTabbedPopup);
                shopPopup.InitShopPopup(defaultShopBalancing, null, true);
                shopPopup.SetButtonsActive(true, false);
                phone = shopPopup;
                break;
        }

        if (phone != null) {
            phone.AnimateOpen(pivot, 0.7f * animationTime);
        }
        // The button's notification is cleared once its app has been opened.
        phoneAppButton.DisableNotif();
    }

    private void ClosePhoneApp () {
        hudCanvasGroup.interactable = true;
    }

    public void ChangeHotelImageStart () {
        // The stored value is 1-based; a missing value opens chapter 1's exterior at index 0.
        ChangeHotelImage(PlayerData.LoadInt(MAINSCREEN_CHAPTER_VALUE, 1) - 1);
    }

    private void ChangeHotelImage (int chapterIndex, bool animated = false) {
        // Opening the chapter already shown leaves the exterior untouched.
        if (currentHotelExterior == chapters[chapterIndex].hotelExterior) {
            return;
        }

        if (currentHotelExterior != null) {
            currentHotelExterior.Hide(!animated);
        }

        currentHotelExterior = chapters[chapterIndex].hotelExterior;
        currentHotelExterior.Show(!animated);
    }

    private void UpdatePhoneApps () {
        SnapgramManager.Instance.UpdateInfo ();
        StorybookManager.Instance.UpdateInfo ();
        TwinkleManager.Instance.UpdateInfo ();
    }

    /// <summary>
    /// Which side, if any, currently borrows a neighbouring chapter's nodes; None comes first, so
    /// it is the default value.
    /// </summary>
    enum PreviewType {
        None,
        Left,
        Right
    }

    /// <summary>
    /// One entry per chapter, in chapter order, so chapter n lives at index n - 1; Colors is handed
    /// to the background cycler.
    /// </summary>
    [System.Serializable]
    public class ChapterInfo
    {
        public LevelNodesContainer LevelNodesContainer;
        public HotelExterior hotelExterior;
        public List<Color> Colors;
    }
}
