/*
 * Drives a paged achievements grid. Init fills the container with scrollSize × pagesCount tiles
 * and hands their ScrollObjects to horizontalScroll. SwitchPage picks a target offset in _lerpTo
 * and sets _lerp, and Update then eases the container toward that offset until it snaps. Update
 * also rewrites the chapter label every frame from horizontalScroll's page.
 */
using System.Collections.Generic;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AchievementsPopup : PopupBaseWindow
{
    [SerializeField] private AchievementItem itemPrefab;
    [SerializeField] private RectTransform container;
    [SerializeField] private GameObject scrollContainer;
    [SerializeField] private TextMeshProUGUI chapterText;

    [SerializeField] private Button playButton;
    [SerializeField] private Button backButton;
    
    [SerializeField] private TextMeshProUGUI page;
    [SerializeField] private int scrollSize = 4;
    [SerializeField] private int pagesCount = 8;
    [SerializeField] private GameObject swipePage;
    [SerializeField] private ScrollRect contentScrollRect;
    
    [SerializeField] private Image scrollMaskImage;
    [SerializeField] private HorizontalScroll horizontalScroll;
    [SerializeField] private float scrollDecelerationRate = 10f;

    private List<AchievementItem> allItemsInfo;
    private List<AchievementItem> achieventItems = new List<AchievementItem>();
    private int currentPage;
    private Vector2 _lerpTo = Vector2.zero;
    private string locationId;
    private bool _lerp;


    public void Init()
    {
        transform.localScale = Vector3.one;
        currentPage = 0;
        FillScroll();
        playButton.onClick.AddListener(Close);

    }

    private void Update()
    {
        if (_lerp)
        {
            // The step is clamped to 1 so a long frame never overshoots. At a rate of 10 and 0.05
            // s per frame, the container covers half the remaining distance each frame.
            var decelerate = Mathf.Min(scrollDecelerationRate * Time.deltaTime, 1f);
            container.anchoredPosition =
                Vector2.Lerp(container.anchoredPosition, _lerpTo, decelerate);

            // A squared distance under 0.25 means the container is within half a unit. It then
            // snaps exactly and clears the ScrollRect velocity, so inertia does not drift it off
            // the page.
            if (Vector2.SqrMagnitude(container.anchoredPosition - _lerpTo) < 0.25f)
            {
                container.anchoredPosition = _lerpTo;
                _lerp = false;
                contentScrollRect.velocity = Vector2.zero;
            }
        }
        chapterText.text = "Chapter " + (horizontalScroll.currentPage + 1);
    }

    private void UpdateUpgradeItemsVisibility(int shift)
    {
        // The visible window is [start, end). With currentPage 2 and scrollSize 4, shift -1 gives
        // start 9 and end 13, and shift 1 gives start 8 and end 13.
        int start = currentPage * scrollSize - (shift < 0 ? shift : 0);
        int end = start + scrollSize + (shift > 0 ? shift : 0);
        for (int i = 0; i < achieventItems.Count; i++)
        {
            achieventItems[i].gameObject.SetActive(i >= start && i < end);
        }
    }

    public void StartLevel()
    {
        Shop.Instance.OnShopPlayButtonPressed();
    }

    public void SwitchPage(bool right)
    {
        if (right)
        {
            // Pages run from 0 to pagesCount - 1, and out-of-range requests return without moving.
            if (currentPage + 1 >= pagesCount) return;
            currentPage++;
        }
        else
        {
            if (currentPage <= 0) return;
            currentPage--;
        }

        // One page is the container width plus the grid's horizontal spacing, and y is kept. Width
        // 800 and spacing 20 on page 2 give x -1640.
        _lerpTo = new Vector2(-(container.sizeDelta.x + container.GetComponent<GridLayoutGroup>().spacing.x) * currentPage,
                container.anchoredPosition.y);
        _lerp = true;

        chapterText.text = "Chapter " + (currentPage + 1);
    }

    private void FillScroll()
    {
        List<ScrollObject> scrollObjects = new List<ScrollObject>();
        // The default fields make 4 × 8 = 32 tiles. Titles are 1-based, while Id and the object
        // name are 0-based.
        for (var i = 0; i < scrollSize * pagesCount; i++)
        {
            var achievement = Instantiate(itemPrefab);
            achievement.Init(container, this, i + 1);
            achieventItems.Add(achievement);
            achievement.ScrollObject.Id = i;
            achievement.name = i.ToString();
            scrollObjects.Add(achievement.ScrollObject);
        }

        horizontalScroll.Init(scrollObjects);
    }

    private void OnPlayButtonClicked()
    {
        Close();
    }
}
