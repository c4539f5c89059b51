/*
 * Creates world-space canvases for balloons, mood bars, work gauges and floating text, and parents
 * them under scene objects that are looked up once and then cached. AddWorldCanvas builds the
 * shared base: a Canvas, scaled so that 128 canvas units span one world unit, with a bottom-centre
 * pivot and a sorting order taken from z. Each specialised method then moves the canvas in z
 * relative to PlaneProj's Depth and replaces that sorting order with one of the fixed constants.
 */
using UnityEngine;
using UnityEngine.UI;

public static class PlaneProjHelper
{
	public const int MOOD_CANVAS_SORTING_ORDER = 300;
    public const int BALLOON_CANVAS_SORTING_ORDER = 500;
    public const int TEXT_CANVAS_SORTING_ORDER = 500;
    public const int MOVING_SPRITE_SORTING_ORDER = 600;
    public const int WORKGAUGE_CANVAS_SORTING_ORDER = 550;

    public const float SFX_CAMERA_OFFSET = 0.1f;
    public const float BALLOON_CAMERA_OFFSET = 0.1f;
    public const float WORKGAUGE_CAMERA_OFFSET = 0.1f;
    /// <summary>
    /// 1/128, so a canvas 128 units wide covers one world unit.
    /// </summary>
    public static float CanvasScale { get{ return 1 / (float)128; } }
    private static GameObject _balloonManagerObj;
    private static GameObject _moodBarManagerObj;

    /// <summary>
    /// These are the component lists given to the GameObject constructor; the hide-in-stories list
    /// also adds a CanvasGroup and a TellStoryUIFader.
    /// </summary>
    private static System.Type[] normalCanvas = new System.Type[] { typeof(Canvas) };
    private static System.Type[] hideInStoriesCanvas = new System.Type[] { typeof(Canvas), typeof(CanvasGroup), typeof(TellStoryUIFader) };

    public static GameObject BalloonManagerObj
    {
        get
        {
            // Unity's overloaded == also treats a destroyed object as null, so a destroyed cached
            // manager leads to a new lookup.
            if(_balloonManagerObj == null)
            {
                _balloonManagerObj = Object.FindObjectOfType<BalloonManager>().gameObject;
            }     
            return _balloonManagerObj;
        }
    }

    public static GameObject MoodBarManagerObj
    {
        get
        {
            if(_moodBarManagerObj == null)
            {
                _moodBarManagerObj = GameObject.Find("MoodBarCanvas");
            }           
            return _moodBarManagerObj;
        }
    }

    public static Canvas AddWorldCanvas(Vector3 position, bool isClickable, bool hideInStories)
    {
        // This needs a BalloonManager in the scene, because it is fetched here to parent the new
        // canvas.
        GameObject managerObject = BalloonManagerObj;
        
        GameObject canvasObject = new GameObject("Canvas", hideInStories ? hideInStoriesCanvas : normalCanvas);
        Canvas canvas = canvasObject.GetComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        // This has the same form as PlaneProj.GetSortingOrder with a factor of 10: z = 2.35 gives
        // (int)(-23.5) = -23, because the cast truncates toward zero.
        canvas.sortingOrder = (int)(position.z * -10);

        RectTransform rect = canvasObject.GetComponent<RectTransform>();
        rect.localScale = new Vector3(CanvasScale, CanvasScale, 1);
        // The bottom-centre pivot makes the canvas grow upward from the given position.
        rect.pivot = new Vector2(0.5f, 0);
        rect.position = position;
        canvasObject.AddComponent<CanvasScaler>();

        if(isClickable)
        {
            canvasObject.AddComponent<GraphicRaycaster>();
        }

        // With worldPositionStays false, the position and scale set above are kept as local values
        // under the manager's transform.
        canvasObject.transform.SetParent(managerObject.transform, false);

        return canvas;
    }

	public static Canvas AddMoodCanvas(Vector3 position)
	{
		Canvas canvas = AddWorldCanvas(position, false, true);
		// Setup sets Depth to -cameraZ - CameraMargin, so with the camera at z = -20 and a margin
		// of 3, Depth is 17 and this z is -16.9, which is 3.1 units in front of the camera.
		canvas.transform.position = new Vector3(canvas.transform.position.x, canvas.transform.position.y, -PlaneProj.Instance.Depth + PlaneProjHelper.BALLOON_CAMERA_OFFSET);
		canvas.sortingOrder = MOOD_CANVAS_SORTING_ORDER;
        // SetParent's default keeps the world position, so the z set above survives the
        // reparenting.
        canvas.transform.SetParent( MoodBarManagerObj.transform);
		return canvas;
	}

    public static Canvas AddBalloonCanvas(Vector3 position, bool hideInStories, float balloonZPosition = 0.0f)
    {
        Canvas canvas = AddWorldCanvas(position, true, hideInStories);
        // A balloonZPosition of 0 means "use the default plane", so an explicit z of exactly 0
        // cannot be requested.
        float zPosition = balloonZPosition != 0.0f ? balloonZPosition : (-PlaneProj.Instance.Depth + PlaneProjHelper.BALLOON_CAMERA_OFFSET);
        canvas.transform.position = new Vector3(canvas.transform.position.x, canvas.transform.position.y, zPosition);
        canvas.sortingOrder = BALLOON_CANVAS_SORTING_ORDER;
        return canvas;
    }

    public static Canvas AddWorkGaugeCanvas(Vector3 position, float balloonZPosition = 0.0f)
    {
        Canvas canvas = AddWorldCanvas(position, false, true);
        float zPosition = balloonZPosition != 0.0f ? balloonZPosition : (-PlaneProj.Instance.Depth + PlaneProjHelper.BALLOON_CAMERA_OFFSET);
        canvas.transform.position = new Vector3(canvas.transform.position.x, canvas.transform.position.y, zPosition);
        canvas.sortingOrder = WORKGAUGE_CANVAS_SORTING_ORDER;
        return canvas;
    }

    public static Canvas AddTextVFXCanvas(Vector3 position)
    {
        Canvas canvas = AddWorldCanvas(position, false, true);
        canvas.transform.position = new Vector3(canvas.transform.position.x, canvas.transform.position.y, -PlaneProj.Instance.Depth + PlaneProjHelper.BALLOON_CAMERA_OFFSET);
        // This overrides the bottom-centre pivot from AddWorldCanvas, so the text is centred on
        // the position.
        canvas.gameObject.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        canvas.sortingOrder = BALLOON_CANVAS_SORTING_ORDER;
        canvas.name = "VFXTextCanvas";
        return canvas;
    }
}
