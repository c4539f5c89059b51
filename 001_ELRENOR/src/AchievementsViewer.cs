/*
 * Shows a book of achievement pages two at a time, with even indexes on the left and odd indexes
 * on the right, and opens the first spread on enable. A button event picks a spread by number, and
 * horizontal mouse drags past a threshold flip one spread forward or back. Each change
 * re-instantiates both page prefabs and raises the page-change event with the spread number.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsViewer : MonoBehaviour 
{
	[SerializeField] public Transform leftPageParent;
	[SerializeField] public Transform rightPageParent;
	[SerializeField] public Image leftPageMask;
	[SerializeField] public Image rightPageMask;
	[SerializeField] float dragThreshold = 200.0f;

	/// <summary>
	/// Expected to hold an even count; spread n covers pages 2n and 2n+1.
	/// </summary>
	[SerializeField] AchievementPage[] pages;

	int currentLeftPageIndex;
	bool hasStartedDrag;
	Vector2 startTouchPositinon;

    private void OnEnable()
    {
        OpenPagesAtLeftIndex(0);
        GameEventSystem.Events.achievementBookButtonPressed.AddListener(OnButtonPressed, this);
        if (pages.Length % 2 != 0) { Debug.LogError("The number of pages in thebook must be even !"); }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
    void OnButtonPressed(int arg0)
    {
        OpenPagesAtLeftIndex(arg0 * 2);
    }

    /// <summary>
    /// Clamps the index to the range 0 to Length-2. With 6 pages, a request for 8 opens pages 4 and
    /// 5 and raises spread 2, so flipping past either end reopens the same spread.
    /// </summary>
    void OpenPagesAtLeftIndex(int leftIndex)
    {
        if (leftIndex < 0) { leftIndex = 0; }
        if (leftIndex > pages.Length - 2) { leftIndex = pages.Length - 2; }

        currentLeftPageIndex = leftIndex;
        OpenPageAtIndex(leftIndex);
        OpenPageAtIndex(leftIndex + 1);

        GameEventSystem.Events.achievementBookPageChange.Invoke(leftIndex /2);
    }

    public void OpenPageAtIndex(int index)
	{
        if (index >= pages.Length) { return; }
		var pageParent = index % 2 == 0 ? leftPageParent : rightPageParent;
		var pageMask = index % 2 == 0 ? leftPageMask : rightPageMask;

		var page = OpenPage(pages[index], pageParent);
		page.pageLockImage = pageMask;
		page.pageIndex = index;
        page.Animate();
        // Opening a page cancels any drag in progress.
        hasStartedDrag = false;
    }
	/// <summary>
	/// Destroys whatever the parent holds, then scales the new page uniformly so its width fills
	/// the parent: a 400-wide parent and an 800-wide prefab give a scale of 0.5.
	/// </summary>
	public AchievementPage OpenPage(AchievementPage pagePrefab, Transform parent = null)
    {
        Transform parentTransform = parent == null ? leftPageParent : parent;

		parentTransform.DestroyAllChildren();
        var page = Instantiate(pagePrefab);
        page.transform.SetParent(parentTransform, false);
		float fromPageWidth = parentTransform.gameObject.GetComponent<RectTransform>().sizeDelta.x / page.gameObject.GetComponent<RectTransform>().sizeDelta.x;
		page.transform.localScale = new Vector3(fromPageWidth, fromPageWidth, fromPageWidth);
		page.transform.localPosition = Vector3.zero;
		return page;
    }
	/// <summary>
	/// A press starts a drag. On release, a rightward move larger than the threshold goes back one
	/// spread and a leftward move goes forward one; shorter moves do nothing.
	/// </summary>
	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			hasStartedDrag = true;
			startTouchPositinon = Input.mousePosition;
		}
		else if(hasStartedDrag && Input.GetMouseButtonUp(0))
		{
			float d = Input.mousePosition.x - startTouchPositinon.x;
			if(Mathf.Abs(d) > dragThreshold)
			{
				if( d > 0)
				{
					OpenPagesAtLeftIndex(currentLeftPageIndex - 2);
				}
				if( d < 0)
				{
					OpenPagesAtLeftIndex(currentLeftPageIndex + 2);
				}

			}
		}
	}
}
